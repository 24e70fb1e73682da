/*
 * Reports the end of an asynchronous AppendLogFile call, passing the error, cancel flag and user
 * state unchanged to its base class.
 */
namespace Installer_Linear1D.OneDCutXWebLog {
    /// <remarks/>
    public partial class AppendLogFileCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal AppendLogFileCompletedEventArgs(System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
        }
    }
}
