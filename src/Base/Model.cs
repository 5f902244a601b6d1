using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Holds one Data per id; a later data with the same id replaces the earlier one.
    /// </summary>
    public class Model
    {
        private Dictionary<int, Data> _datas = new Dictionary<int, Data>();

        public void RegisterData(Data data)
        {
            _datas[data.Id] = data;
        }

        /// <summary>
        /// Null when no data was registered under that id.
        /// </summary>
        public Data GetData(int id)
        {
            Data data;
            _datas.TryGetValue(id, out data);
            return data;
        }
    }
}
