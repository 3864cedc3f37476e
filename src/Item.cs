/// <summary>
/// The store's items: four powerups bought with coins and two real-money items owned once bought.
/// Descs is indexed by (int)Type.
/// </summary>
public class Item {
    public enum Type {
        PBBlaster = 0,
        Speedy,
        Halfoff,
        Slowpoke,
        Takeabreak,
        NukeAds
    }

    public static readonly Item[] Descs = {
        new Item("Item-PBBlaster", "PB Blaster", "Serves every customer on screen. Yours to keep!", 0, 0.99m, Type.PBBlaster),
        new Item("Item-Speedy", "Speedy", "Each line's front customer gets what they want.", 10, 0m, Type.Speedy),
        new Item("Item-Halfoff", "Half-off", "Customers want half as much for a while.", 15, 0m, Type.Halfoff),
        new Item("Item-Slowpoke", "Slowpoke", "Customers walk slower for a while.", 20, 0m, Type.Slowpoke),
        new Item("Item-Takeabreak", "Take a Break", "Customers stand still for a while.", 25, 0m, Type.Takeabreak),
        new Item("Item-NukeAds", "Nuke Ads", "Removes the ads for good.", 0, 1.99m, Type.NukeAds)
    };

    public string spriteName, name, description;
    /// <summary>
    /// Price in coins.
    /// </summary>
    public int price;
    /// <summary>
    /// Price in dollars; nonzero only for the real-money items.
    /// </summary>
    public decimal iapPrice;
    public Type type;

    Item(string spriteName, string name, string description, int price, decimal iapPrice, Type type) {
        this.spriteName = spriteName;
        this.name = name;
        this.description = description;
        this.price = price;
        this.iapPrice = iapPrice;
        this.type = type;
    }
}
