/// <summary>
/// The ATM's entries: coin packs bought with real money (iapID is the store's product id), then
/// free "likes" (price 0, iapID names the page) that give coins once for opening facebookLink.
/// </summary>
public class CoinIAP {
    public static readonly CoinIAP[] Descs = {
        new CoinIAP("ATM-Soda", IAPManager.CoinSoda, 0.99m, 100, null),
        new CoinIAP("ATM-Popcorn", IAPManager.CoinPopcorn, 1.99m, 250, null),
        new CoinIAP("ATM-Nachos", IAPManager.CoinNachos, 4.99m, 700, null),
        new CoinIAP("ATM-CDB", IAPManager.CoinCDB, 9.99m, 1500, null),
        new CoinIAP("ATM-Pile", IAPManager.CoinPile, 19.99m, 3500, null),
        new CoinIAP("Like-FV", "FV", 0m, 10, "http://example.com/like/fv"),
        new CoinIAP("Like-CDB", "CDB", 0m, 10, "http://example.com/like/cdb"),
        new CoinIAP("Like-Fryza", "Fryza", 0m, 10, "http://example.com/like/fryza")
    };

    public string spriteName, iapID;
    /// <summary>
    /// Price in dollars; 0 marks a like.
    /// </summary>
    public decimal price;
    public int amount;
    public string facebookLink;

    CoinIAP(string spriteName, string iapID, decimal price, int amount, string facebookLink) {
        this.spriteName = spriteName;
        this.iapID = iapID;
        this.price = price;
        this.amount = amount;
        this.facebookLink = facebookLink;
    }
}
