// The languages the data policy texts come in; each value is the number of the matching UnityEngine.SystemLanguage,
// so that Translator can pick the translation for the device's language.
public enum SupportedLanguage
{
    EN = 10,
    FR = 14,
    DE = 15,
    IT = 21,
    JP = 22,
    KR = 23,
    RU = 30,
    ES = 34,
    CH = 40,
    CH_TW = 41
}
