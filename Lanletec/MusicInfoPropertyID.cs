/// <summary>
/// Numeric property IDs that CMusicInfo.GetProperty passes to the native proxy.
/// </summary>
public enum MusicInfoPropertyID
{
    Property_Title        = 0x00000015,  // 21
    Property_Artist        = 0x00000014,  // 20
    Property_Duration     = 0x0000001B,  // 27
    Property_Protected    = 0x0000001D,  // 29
};
