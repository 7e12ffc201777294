/*
 * Event data that holds one Updated object, set at construction and read-only after that.
 */
using System;

namespace lanviTor.Windows
{
    public class FsTreeViewPropertyEventArgs : EventArgs
    {
        private readonly object oUpdated;
        
        public object Updated 
        { 
            get {return oUpdated;}
        }
        public FsTreeViewPropertyEventArgs(object updated)
            : base()
        {
            oUpdated = updated;
        }
    }
}
