// Stand-in for I2 Localization's Localize component: when enabled or the language changes, sets the NGUI label on its object to its term's translation.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string Term;

        void OnEnable()
        {
            OnLocalize();
        }

        public void OnLocalize()
        {
            UILabel label = GetComponent<UILabel>();
            if (label != null && !string.IsNullOrEmpty(Term)) label.text = LocalizationManager.GetTermTranslation(Term);
        }
    }
}
