/*
 * Holds the app ID, an optional mode, and the A/B test and data-deletion callbacks, all passed in
 * through one constructor. Every property has a private setter, so nothing changes after
 * construction. Validate checks only the app ID; the callbacks and Mode may be null.
 */
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.DataPolicy;

namespace BrataRen.Framework.Core.App {
    public class GGAppConfig {
        /// <summary>
        /// None of the delegate arguments is checked, so any of them may be null. Leaving i_mode
        /// out stores null, meaning no mode was given.
        /// </summary>
        public GGAppConfig(string i_ggAppId, ABTestService.RegisterSuccessCallback i_onABTestRegisterSuccessCallback, ABTestService.RegisterErrorCallback i_onABTestRegisterFailCallback, ABTestService.ExitTestCallback i_onABTestExitTestCallback, ABTestService.ABTestBootFlowCompletedCallback i_onABTestBootFlowCompletedCallback, GDPRClientServiceConsts.DeleteDataFromDevice i_onDeleteDataFromDeviceCallback, GGMode? i_mode = null) {
            GGAppID                           = i_ggAppId;
            OnABTestRegisterSuccessCallback   = i_onABTestRegisterSuccessCallback;
            OnABTestRegisterFailCallback      = i_onABTestRegisterFailCallback;
            OnABTestExitTestCallback          = i_onABTestExitTestCallback;
            OnABTestBootFlowCompletedCallback = i_onABTestBootFlowCompletedCallback;
            OnDeleteDataFromDeviceCallback    = i_onDeleteDataFromDeviceCallback;
            Mode                              = i_mode;
        }

        /// <summary>
        /// Because this constructor is private, outside code must use the full constructor to
        /// create an instance.
        /// </summary>
        private GGAppConfig(){
        }

        public string                               GGAppID                           { get; private set; }
        public GGMode?                              Mode                              { get; private set; }
        public ABTestService.RegisterSuccessCallback OnABTestRegisterSuccessCallback   { get; private set; }
        public ABTestService.RegisterErrorCallback  OnABTestRegisterFailCallback      { get; private set; }
        public ABTestService.ExitTestCallback       OnABTestExitTestCallback          { get; private set; }
        public ABTestService.ABTestBootFlowCompletedCallback OnABTestBootFlowCompletedCallback { get; private set; }
        public GDPRClientServiceConsts.DeleteDataFromDevice OnDeleteDataFromDeviceCallback    { get; private set; }
                



        /// <summary>
        /// Used during initialization cycle of framework to batch check for GG App configurations.
        /// Decides wheather GG App configurations are valid are not.
        /// </summary>
        /// <returns><code>bool</code> value which indicates GG App configurations are valid are not.</returns>
        public bool Validate() {
            // For example, null or "" gives false. Any non-empty string gives true, including one
            // made only of spaces.
            bool ret = !string.IsNullOrEmpty(GGAppID) ;
            return ret;
        }
    }
}
