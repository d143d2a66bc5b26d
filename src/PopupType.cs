/// <summary>
/// Which camera screen opened the after-photo pop-up.
/// </summary>
public enum PopupType
{
    eDiy,
    eBuildIn
}
