using System.Windows.Forms;

namespace AemCompanionCommon
{
    /// <summary>
    /// A control that runs actions on the thread that owns it.
    /// </summary>
    public interface IThreadSafeControl
    {
        /// <summary>
        /// Runs the action on the control's thread; with newThread the caller does not wait.
        /// </summary>
        void InvokeThreadSafe(MethodInvoker action, bool newThread);
    }
}
