/*
 * Option panel for four general settings. Load copies them from Config.Current into checkboxes,
 * and Save writes the checkbox states back before returning the base class's Save result.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace UniversalPackageBuilder3.UI.Dialogs.OptionPanel
{
    public partial class GeneralOption : FSLib.Windows.Forms.OptionConfigForm.AbstractOptionConfigUI
    {
        public GeneralOption()
        {
            InitializeComponent();
            this.Text = "常规选项";
        }

        /// <summary>
        /// Both icons are fixed resources returned on every read.
        /// </summary>
        public override Image Image
        {
            get
            {
                return Properties.Resources.home_16;
            }
        }

        public override Image BigImage
        {
            get
            {
                return Properties.Resources.home_32;
            }
        }

        private void GeneralOption_Load(object sender, EventArgs e)
        {
            this.chkPreventPosition.Checked = Config.Current.PreserveDialogPosition;
            this.chkKeepFocus.Checked = Config.Current.KeepFileTreeFocus;
            this.chkShowDiagnosticsInfo.Checked = Config.Current.ShowDiagnosticsInfo;
            this.chkUsingNaturalSorting.Checked = Config.Current.UsingNaturalSorting;
        }

        /// <summary>
        /// Each checkbox is written back to the same setting Load read it from, so every value
        /// round-trips unchanged unless the user toggles it.
        /// </summary>
        public override bool Save()
        {
            Config.Current.PreserveDialogPosition = this.chkPreventPosition.Checked;
            Config.Current.KeepFileTreeFocus = this.chkKeepFocus.Checked;
            Config.Current.ShowDiagnosticsInfo = this.chkShowDiagnosticsInfo.Checked;
            Config.Current.UsingNaturalSorting = this.chkUsingNaturalSorting.Checked;
            return base.Save();
        }
    }
}
