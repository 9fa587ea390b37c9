using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.UI
{
    /// <summary>
    /// A data policy dialog driven by the GDPR dialog controller.
    /// </summary>
    public interface IGDPRControllerAware
    {
        void SetGDPRDialogController(GDPRDialogController i_dialogController);

        GDPRDialogController GetGDPRDialogController();

        GDPRDialogController.DialogType GetDialogType();

        bool RequestShow(Dictionary<DialogOptions, object> options = null);

        bool RequestHide();
    }
}
