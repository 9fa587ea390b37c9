using BrataRen.Framework.Common;
using BrataRen.VelteNor;

#if UNITY_ANDROID
public class DummyAndroidAdAdapter {
    public DummyAndroidAdAdapter() {
    }
}
#endif
