using BrataRen.Framework.Common;
using BrataRen.Framework.Graph;
using BrataRen.VelteNor;
using BrataRen.Framework.Services.AdProvider;

#if UNITY_ANDROID
public class DummyAndroidAdAdapter {
    public DummyAndroidAdAdapter() {
    }
}
#endif
