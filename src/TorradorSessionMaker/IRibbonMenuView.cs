/*
 * Enables or disables each ribbon command on its own: new, load, save, save as, wireless transfer
 * and finalize session.
 */
namespace TorradorSessionMaker {
    public interface IRibbonMenuView {
        void SetNewSessionEnabled(bool value);

        void SetLoadSessionEnabled(bool value);

        void SetSaveSessionEnabled(bool value);

        void SetSaveAsEnabled(bool value);

        void SetTransferWirelessEnabled(bool value);

        void SetFinalizeSessionEnabled(bool value);
    }
}
