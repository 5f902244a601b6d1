/*
 * Checks Lane geometry and point editing, Effect playback, Billboard facing and RigInput axis
 * clamping, each on a fresh scene from Host.Fresh that is advanced with Host.Frames. MakeLane
 * builds a lane through (0,0,0), (0,0,4) and (6,0,4), whose segments of 4 and 6 give the numbers
 * traced below. Lane edits are checked through point positions, child names and TotalLength.
 */
using Base;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// The points are created as children named Point_0 to Point_2 before the Lane component is
    /// added.
    /// </summary>
    static Lane MakeLane()
    {
        Host.Fresh();
        var go = new GameObject("Lane");
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(0, 0, 4), new Vector3(6, 0, 4) };
        for (int i = 0; i < points.Length; i++) Utility.CreateGameObject(go.transform, "Point_" + i).transform.localPosition = points[i];
        return go.AddComponent<Lane>();
    }

    /// <summary>
    /// Compares vectors within 0.001 and prints both vectors when the assertion fails.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.001f, expected + " != " + actual);
    }

    [Fact]
    public void LaneQueriesFollowItsPoints()
    {
        Lane lane = MakeLane();
        // The segments are 4 and 6 long, so the total is 10.
        Assert.Equal(10f, lane.TotalLength, 3);
        // Distance 2 falls on the first segment at (0,0,2), distance 7 falls 3 into the second at
        // (3,0,4), and distance 20 is past the end and stays on the last point.
        Near(new Vector3(0, 0, 2), lane.GetPoint(2f).Position);
        Near(new Vector3(3, 0, 4), lane.GetPoint(7f).Position);
        Near(new Vector3(6, 0, 4), lane.GetPoint(20f).Position);
        // Measured from point 1 at (0,0,4), 2 along the second segment gives (2,0,4).
        Near(new Vector3(2, 0, 4), lane.GetPointFromIndex(1, 2f).Position);

        int segment;
        float length;
        // (3,0,5) projects onto segment 1 at (3,0,4), which lies 3 into that segment.
        Near(new Vector3(3, 0, 4), lane.GetNearestPoint(new Vector3(3, 0, 5), out segment, out length).Position);
        Assert.Equal(1, segment);
        Assert.Equal(3f, length, 3);
        // (2,0,5) projects 2 into the second segment, so its distance along the whole lane is 4 +
        // 2 = 6.
        Assert.Equal(6f, lane.GetProjectiveLength(new Vector3(2, 0, 5)), 3);
        // A point 3 off the centre line reads 1.25 outside, while (3,0,5), 1 off the line, still
        // counts as inside.
        Assert.Equal(1.25f, lane.HowFarOutsideLane(new Vector3(3, 0, 7)), 3);
        Assert.True(lane.IsInsideLane(new Vector3(3, 0, 5)));
        Assert.False(lane.IsInsideLane(new Vector3(3, 0, 7)));
    }

    [Fact]
    public void LanePointsAreAddedDeletedAndRenumbered()
    {
        Lane lane = MakeLane();
        // Two copies act as neighbouring lanes, so the test can check that point edits keep
        // LastLane and NextLane.
        Lane before = Object.Instantiate(lane.gameObject).GetComponent<Lane>(), after = Object.Instantiate(lane.gameObject).GetComponent<Lane>();
        lane.LastLane = before;
        lane.NextLane = after;
        // Extends 5 past (6,0,4) along the last segment's direction to (11,0,4), making the length
        // 15.
        lane.AddForwardPoint(5f);
        Assert.Equal("Point_3", lane.Points[3].name);
        Near(new Vector3(11, 0, 4), lane.Points[3].transform.position);
        Assert.Equal(15f, lane.TotalLength, 3);
        // Extends 2 behind (0,0,0) against the first segment to (0,0,-2) and renames the shifted
        // points to match their new indexes, making the length 17.
        lane.AddBackwardPoint(2f);
        Assert.Equal(5, lane.Points.Length);
        Near(new Vector3(0, 0, -2), lane.Points[0].transform.position);
        Assert.Equal("Point_1", lane.Points[1].name);
        Assert.Equal(17f, lane.TotalLength, 3);
        Assert.Same(before, lane.LastLane);
        // Deleting one point at each end returns to the three original points and length 10, and
        // both neighbours are unchanged.
        lane.DeleteForwardPoint();
        Assert.Same(after, lane.NextLane);
        lane.DeleteBackwardPoint();
        Assert.Same(before, lane.LastLane);
        Assert.Equal(3, lane.Points.Length);
        Near(Vector3.zero, lane.Points[0].transform.position);
        Assert.Equal(10f, lane.TotalLength, 3);

        // A copy of point 0 parented to the lane shows up in Points with no call on the lane; it
        // sits at child index 1, named Point_1, and the children are renumbered up to Point_3.
        var copy = (GameObject)Object.Instantiate(lane.Points[0].gameObject);
        copy.transform.SetParent(lane.transform);
        Assert.Equal(4, lane.Points.Length);
        Assert.Same(copy.transform, lane.transform.GetChild(1));
        Assert.Equal("Point_1", copy.name);
        Assert.Equal("Point_3", lane.transform.GetChild(3).name);
        // Three backward deletes on four points leave two, so the third delete removes nothing.
        for (int i = 0; i < 3; i++) lane.DeleteBackwardPoint();
        Assert.Equal(2, lane.Points.Length);
    }

    [Fact]
    public void EffectRestartsAnimatorsAndLeavesPlayingParticlesAlone()
    {
        Host.Fresh();
        var go = new GameObject("Fx");
        var animator = Utility.CreateGameObject(go.transform, "Anim").AddComponent<Animator>();
        var particles = Utility.CreateGameObject(go.transform, "Particles").AddComponent<ParticleSystem>();
        var effect = go.AddComponent<Effect>();
        // One frame after Play, both the effect and its particle system report playing.
        effect.Play();
        Host.Frames(1);
        Assert.True(effect.IsPlaying && particles.isPlaying);
        // With particles started by hand and set to time 1, Play clears the animator bool but
        // leaves the particle time at 1, so particles that are already playing are not restarted.
        effect.Stop();
        particles.Play();
        particles.time = 1f;
        animator.SetBool("On", true);
        effect.Play();
        Assert.False(animator.GetBool("On"));
        Assert.Equal(1f, particles.time);
        // After Stop the particles halt, and the next Play clears the animator again and starts
        // the particles.
        effect.Stop();
        Assert.False(particles.isPlaying);
        animator.SetBool("On", true);
        effect.Play();
        Assert.False(animator.GetBool("On"));
        Assert.True(particles.isPlaying);
    }

    [Fact]
    public void BillboardFacesTheMainCamera()
    {
        Host.Fresh();
        var cam = new GameObject("Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // A camera turned 90 degrees about Y looks along +X, so a plain billboard ends up facing
        // -X and a reversed one faces +X.
        cam.transform.rotation = Quaternion.Euler(0, 90, 0);
        var facing = new GameObject("Sign").AddComponent<Billboard>();
        var reversed = new GameObject("Back").AddComponent<Billboard>();
        reversed.reverseFace = true;
        Host.Frames(1);
        Near(new Vector3(-1, 0, 0), facing.transform.forward);
        Near(new Vector3(1, 0, 0), reversed.transform.forward);
    }

    [Fact]
    public void RigInputClampsThePointer()
    {
        Host.Fresh();
        new GameObject("Input").AddComponent<RigInput>();
        // An X axis of 3 is read back as 1, while a Y of -0.5 is already in range and passes
        // through; Fire1 held down sets IsDragging after one frame.
        CrossPlatformInputManager.SetAxis("Mouse X", 3f);
        CrossPlatformInputManager.SetAxis("Mouse Y", -0.5f);
        CrossPlatformInputManager.SetButtonDown("Fire1");
        Host.Frames(1);
        Assert.Equal(1f, RigInput.Mouse_X);
        Assert.Equal(-0.5f, RigInput.Mouse_Y);
        Assert.True(RigInput.IsDragging);
        CrossPlatformInputManager.SetButtonUp("Fire1");
        // An X axis of -4 is read back as -1, and releasing Fire1 clears IsDragging.
        CrossPlatformInputManager.SetAxis("Mouse X", -4f);
        Host.Frames(1);
        Assert.Equal(-1f, RigInput.Mouse_X);
        Assert.False(RigInput.IsDragging);
    }
}
