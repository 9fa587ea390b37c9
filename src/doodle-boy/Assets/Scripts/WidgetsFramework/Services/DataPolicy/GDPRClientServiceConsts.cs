namespace BrataRen.Framework.Services.DataPolicy
{
    public class GDPRClientServiceConsts
    {
        /// <summary>
        /// Deletes the user's data from this device, once the backend has deleted it.
        /// </summary>
        public delegate void DeleteDataFromDevice();
    }
}
