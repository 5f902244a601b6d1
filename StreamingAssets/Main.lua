-- Starts the game as the non-Lua path does: the Main component drives the app.
function Main()
    print("Main.lua: Main")
    CS.UnityEngine.GameObject.Find("Startup"):AddComponent(typeof(CS.Main))
end
