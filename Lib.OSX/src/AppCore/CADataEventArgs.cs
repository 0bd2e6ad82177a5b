/*
 * Event arguments that carry one value of any type to handlers.
 */
namespace Lib.OSX.AppCore
{
    public class CADataEventArgs<TData> : System.EventArgs
    {
        public CADataEventArgs(TData data)
        {
            this.Data = data;
        }

        public TData Data
        {
            // Set only in the constructor; handlers can read it but not replace it.
            get; private set;
        }
    }
}
