using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a plane build as UI images, one per part.
/// </summary>
public class PlanePreviewController : MonoBehaviour
{
    public Image body;
    public Image tail;
    public Image engine;
    public Image engineCover;
    public Image wings;
    public Image cabin;

    public void RefreshPlane(PlaneBuilder builder)
    {
        SetPart(body, builder.bodyId);
        SetPart(tail, builder.tailId);
        SetPart(engine, builder.engineId);
        SetPart(engineCover, builder.engineCoverId);
        SetPart(wings, builder.wingsId);
        SetPart(cabin, builder.cabinId);
    }

    void SetPart(Image image, string itemId)
    {
        // A body without a cabin leaves cabinId null, so no item is found.
        ShopItemDescription item = ShopItemsController.instance.GetItemById(itemId);
        image.sprite = item != null ? item.GetMainSprite() : null;
    }
}
