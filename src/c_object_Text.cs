/*
 * Pairs an id with a value that is either a string or a list of nested instances, so values can
 * form a tree.
 */
using System.Collections.Generic;

namespace dbhelp
{
    public class c_object_Text
    {
        public string Id = "";
        public object _Value = new object();
        public bool _bc_object_List = false;
        public c_object_Text(string cid, string value)
        {
            Id = cid;
            _Value = value;
            _bc_object_List = false;
        }
        /// <summary>
        /// The flag comes from the caller here, so a list value is not forced to be marked true.
        /// </summary>
        public c_object_Text(string cid, List<c_object_Text> value, bool bcObjectLIst)
        {
            Id = cid;
            _Value = value;
            _bc_object_List = bcObjectLIst;
        }
    }
}
