/*
 * Reward kinds with explicit integer values 0 to 13, so the numbers stay the same if members are
 * reordered.
 */
namespace GalsaNia.Quatatia.Modules.Rewards {
public enum RewardType {
    Money = 0,
    Premium = 1,
    Booster = 2,
    Card = 3,
    RandomCard = 4,
    RandomCardLevel = 5,
    Cardset = 6,
    GiftCard = 7,
    Xp = 8,
    Animal = 9,
    StoredMoney = 10,
    UserTask = 11,
    Product = 12,
    RandomPart = 13
}
}
