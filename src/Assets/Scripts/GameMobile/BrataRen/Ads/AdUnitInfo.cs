namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// An ad unit: on which kind of device, the game's id for it, the ad network's unit id, and its ad type.
    /// </summary>
    public class AdUnitInfo
    {
        public readonly AdDeviceType DeviceType;
        public readonly string ID;
        public readonly string AdUnitID;
        public readonly AdType Type;

        public AdUnitInfo(AdDeviceType i_deviceType, string i_id, string i_adUnitID, AdType i_type)
        {
            DeviceType = i_deviceType;
            ID = i_id;
            AdUnitID = i_adUnitID;
            Type = i_type;
        }
    }
}
