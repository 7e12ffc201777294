/*
 * Cancelable event data that carries a Current and a Proposed object. A handler can look at a
 * pending change from one to the other and stop it by setting Cancel.
 */
using System.ComponentModel;

namespace lanviTor.Windows
{
    public class FsTreeViewCancelEventArgs:CancelEventArgs
    {
        private readonly object oCurrent;
        private readonly object oProposed;

        public object Current 
        {
            get { return oCurrent;}
        }
        public object Proposed 
        {
            get { return oProposed; }
        }        
        public FsTreeViewCancelEventArgs(object current, object proposed)
            : base()
        {
            oCurrent = current;
            oProposed = proposed;
        }
    }
}
