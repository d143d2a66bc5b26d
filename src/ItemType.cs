/// <summary>
/// Kind of purchasable item; the names are part of the PlayerPrefs keys IapManager stores.
/// </summary>
public enum ItemType
{
    eAll,
    eBuildIn,
    eDiyEyeShadow,
    eDiyRouge,
    eDiyBlusher,
    eDiyHeadWear,
    eDecorationParticle,
    eDecorationPhotoFrame,
    eDecorationPaper,
    eDecorationText
}
