/// <summary>
/// The clerks the player can stand behind the counter. GameManager gives some of them a perk by
/// name, so those names must stay.
/// </summary>
public class Clerk {
    public static readonly Clerk[] Descs = {
        new Clerk("Clerk-Classic", "Classic", "Your trusty first clerk.", 0),
        new Clerk("Clerk-Zombie", "Zombie", "Scares off a tenth of the customers.", 100),
        new Clerk("Clerk-Superhero", "Superhero", "Customers drop powerups more often.", 150),
        new Clerk("Clerk-Pirate", "Pirate", "Customers drop coins more often.", 200),
        new Clerk("Clerk-Robot", "Robot", "Beep boop. Looks sharp.", 250),
        new Clerk("Clerk-Cowboy", "Cowboy", "Fastest counter in the West.", 300)
    };

    public string spriteName, name, description;
    /// <summary>
    /// Price in coins.
    /// </summary>
    public int price;

    Clerk(string spriteName, string name, string description, int price) {
        this.spriteName = spriteName;
        this.name = name;
        this.description = description;
        this.price = price;
    }
}
