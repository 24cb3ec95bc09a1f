using System;
using CommandInterface;

namespace ImagingShop.Forms {
    /// <summary>
    /// Interface for fast access to settings wizard
    /// </summary>
    public interface ISettingsWizardProvider {
        /// <summary>
        /// Runs settings wizard
        /// </summary>
        void RunSettingsWizard(object obj, EventArgs ea);
    } //ISettingsWizardProvider
} //ImagingShop.Forms
