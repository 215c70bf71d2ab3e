/*
 * Device property page that asks for a password twice before the wizard may move on. Moving next
 * shows a message box when the password is empty or the two entries differ. It is allowed only
 * when both entries are equal and not empty. Showing the page clears both fields and sets the page
 * heading.
 */
using System.Text;
using EngineLib;
using DTEngine;
using MideRa.Utils;
using System.Windows;

namespace MideRa.ViewModel
{
    class ProtectedPropPage : DeviceInfo
    {
        public string Password = "";
        public string PasswordConfirm = "";

        public ProtectedPropPage(MideRa wizard)
            : base(wizard)
        {
        }

        public override bool MoveNextPageCommandExecute()
        {
            if (Password == "")
            {
                System.Windows.MessageBox.Show(App.m_MainWnd,
                    Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_NO_PASS),
                "Obtanix Pro",
                                                MessageBoxButton.OK);
            }
            else if (Password != PasswordConfirm)
            {
                System.Windows.MessageBox.Show(App.m_MainWnd,
                    Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_ERROR_PASSWORD),
                "Obtanix Pro",
                                                MessageBoxButton.OK);
            }
            // With Password a and PasswordConfirm b, the mismatch message appears and the result
            // is false. With both set to a, there is no message and the result is true.
            return (PasswordConfirm == Password) && (Password != "");
        }

        protected override string GetNextButtonText()
        {
            return Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_DEVICE_PROP_BUTTON);
        }

        public override void OnShowPage()
        {
            // Each showing gets a new view with empty password boxes, so the values typed last
            // time are dropped to match them.
            Password = "";
            PasswordConfirm = "";
            base.OnShowPage();
            // The heading is set after the base page's OnShowPage has run.
            this.PageName = Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_DEVICES_PROP_PAGE_HEAD);
        }
    }
}
