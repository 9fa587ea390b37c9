namespace BrataRen.Framework.Logger
{
    public static class GGErrorCodes
    {
        public const int INTERNAL_ERROR = 10000;
    }
}
