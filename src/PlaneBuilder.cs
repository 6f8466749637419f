/*
 * Fluent description of a plane's parts and the stats derived from them. Each setter stores a part
 * id and looks it up in the shop catalog for one stat. The body gives health and the cabin id, the
 * tail gives the turn coefficient, the engine gives speed, the engine cover gives shoot speed and
 * the wings give the ammo coefficient. GetStringData and CreateFromStringData carry the five part
 * ids between peers, joined by '~'. The cabin id is not included; it is re-derived from the body.
 */
using UnityEngine;

public class PlaneBuilder
{
    public float health { get; private set; }

    public float speedCoeff { get; private set; }

    public float angSpeedCoeff { get; private set; }

    public float ammoCoeff { get; private set; }

    public float shootSpeed { get; private set; }

    public string bodyId { get; private set; }

    public string tailId { get; private set; }

    public string engineId { get; private set; }

    public string engineCoverId { get; private set; }

    public string wingsId { get; private set; }

    public string cabinId { get; private set; }

    /// <summary>
    /// Every stat starts at 1 and the default parts are applied on top, so the shop catalog must be
    /// reachable whenever a builder is created.
    /// </summary>
    private PlaneBuilder()
    {
        health = 1.0f;
        speedCoeff = 1.0f;
        angSpeedCoeff = 1.0f;
        ammoCoeff = 1.0f;
        shootSpeed = 1.0f;

        SetBody("body_01");
        SetTail("tail_01");
        SetEngine("engine_01");
        SetEngineCover("engineCover_01");
        SetWings("wings_01");
    }

    /// <summary>
    /// A stat is replaced only when the catalog has the item and its value is positive. Otherwise
    /// the previous value stays, whether that is the default 1 or a default part's value.
    /// </summary>
    void UpdateHealthBy(string itemId)
    {
        ShopItemDescription info = ShopItemsController.instance.GetItemById(itemId);
        if (info != null)
        {
            if (info.health > 0)
                health = info.health;
        }
    }
    void UpdateSpeedBy(string itemId)
    {
        ShopItemDescription info = ShopItemsController.instance.GetItemById(itemId);
        if (info != null)
        {
            if (info.speedCoeffitient > 0)
                speedCoeff = info.speedCoeffitient;
        }
    }
    /// <summary>
    /// Only a non-empty catalog value replaces the cabin id, so a body without one keeps the
    /// previous cabin id.
    /// </summary>
    void UpdateCabinBy(string itemId)
    {
        ShopItemDescription info = ShopItemsController.instance.GetItemById(itemId);
        if (info != null)
        {
            if (info.cabinId != string.Empty)
            {
                cabinId = info.cabinId;
            }
                
        }
    }
    void UpdateAngSpeedBy(string itemId)
    {
        ShopItemDescription info = ShopItemsController.instance.GetItemById(itemId);
        if (info != null)
        {
            if (info.angSpeedCoeffitient > 0)
                angSpeedCoeff = info.angSpeedCoeffitient;
        }
    }
    void UpdateAmmoBy(string itemId)
    {
        ShopItemDescription info = ShopItemsController.instance.GetItemById(itemId);
        if (info != null)
        {
            if (info.ammoCoeffitient > 0)
                ammoCoeff = info.ammoCoeffitient;
        }
    }
    void UpdateShootSpeedBy(string itemId)
    {
        ShopItemDescription info = ShopItemsController.instance.GetItemById(itemId);
        if (info != null)
        {
            if (info.shootSpeedCoeffitient > 0)
                shootSpeed = info.shootSpeedCoeffitient;
        }
    }

    /// <summary>
    /// Each setter returns the same builder for chaining. Setting a part again replaces its stat
    /// only if the new part defines a positive value.
    /// </summary>
    public PlaneBuilder SetBody(string bodyId)
    {
        this.bodyId = bodyId;
        UpdateCabinBy(bodyId);
        UpdateHealthBy(this.bodyId);
        return this;
    }
    public PlaneBuilder SetTail(string tailId)
    {
        this.tailId = tailId;
        UpdateAngSpeedBy(this.tailId);
        return this;
    }
    public PlaneBuilder SetEngine(string engineId)
    {
        this.engineId = engineId;
        UpdateSpeedBy(this.engineId);
        return this;
    }
    public PlaneBuilder SetEngineCover(string engineCoverId)
    {
        this.engineCoverId = engineCoverId;
        UpdateShootSpeedBy(this.engineCoverId);
        return this;
    }
    public PlaneBuilder SetWings(string wingsId)
    {
        this.wingsId = wingsId;
        UpdateAmmoBy(this.wingsId);
        return this;
    }

    /// <summary>
    /// Five ids in fixed order: body, tail, engine, engine cover, wings. CreateFromStringData reads
    /// them back by position.
    /// </summary>
    public string GetStringData()
    {
        return string.Join("~", bodyId, tailId, engineId, engineCoverId, wingsId);
    }

    /// <summary>
    /// Null or empty data gives the default plane. Missing trailing fields keep the default parts,
    /// so "body_02~tail_03" would set only the body and the tail.
    /// </summary>
    public static PlaneBuilder CreateFromStringData(string data)
    {
        PlaneBuilder builder = Default();
        if (string.IsNullOrEmpty(data))
        {
            return builder;
        }
        string[] contents = data.Split(new char[] { '~' });
        if (contents.Length > 0) builder.SetBody(contents[0]);
        if (contents.Length > 1) builder.SetTail(contents[1]);
        if (contents.Length > 2) builder.SetEngine(contents[2]);
        if (contents.Length > 3) builder.SetEngineCover(contents[3]);
        if (contents.Length > 4) builder.SetWings(contents[4]);
        return builder;
    }

    /// <summary>
    /// Picks one catalog item of each part type with equal chance. Each type must have at least one
    /// item, or the index is out of range.
    /// </summary>
    public static PlaneBuilder Random()
    {
        ShopItemDescription[] bodyItems = ShopItemsController.instance.GetItemsOfType(ShopItemDescription.PlanePartType.Body);
        ShopItemDescription[] tailItems = ShopItemsController.instance.GetItemsOfType(ShopItemDescription.PlanePartType.Tail);
        ShopItemDescription[] engineItems = ShopItemsController.instance.GetItemsOfType(ShopItemDescription.PlanePartType.Engine);
        ShopItemDescription[] engineCoverItems = ShopItemsController.instance.GetItemsOfType(ShopItemDescription.PlanePartType.EngineCover);
        ShopItemDescription[] wingsItems = ShopItemsController.instance.GetItemsOfType(ShopItemDescription.PlanePartType.Wings);
        return Default()
            .SetBody(bodyItems[UnityEngine.Random.Range(0, bodyItems.Length)].titleId)
            .SetTail(tailItems[UnityEngine.Random.Range(0, tailItems.Length)].titleId)
            .SetEngine(engineItems[UnityEngine.Random.Range(0, engineItems.Length)].titleId)
            .SetEngineCover(engineCoverItems[UnityEngine.Random.Range(0, engineCoverItems.Length)].titleId)
            .SetWings(wingsItems[UnityEngine.Random.Range(0, wingsItems.Length)].titleId);
    }

    public static PlaneBuilder Default()
    {
        return new PlaneBuilder();
    }
}
