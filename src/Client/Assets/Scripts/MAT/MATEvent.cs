// The analytics events (TelnoNex.TrackMATAction routes by value: <50 to every SDK, 50-99 to Facebook, >=100 to Kochava).
// IapPurchase.trackPurchase pins the gem packs (13-19); nothing pins the others, so they take plain values below 50.
public enum MATEvent
{
    OPEN_GAME = 1,
    DAILY_FIRST_OPEN = 2,
    FINISH_FIRST_GUIDE_STAGE = 3,
    FINISH_ACADEMY_GUIDE_STAGE = 4,
    FINISH_MILITARY_GUIDE_STAGE = 5,
    FINISH_HERO_HALL_GUIDE_STAGE = 6,
    FINISH_LEVEL_UP_KING_SKILL_GUIDE_STAGE = 7,
    FINISH_OCCUPY_RESOURCE = 8,
    FINISH_ASSIGN_HERO_SKILL = 9,
    FINISH_ALL_GUIDE_STAGE = 10,
    CASTLE_6 = 11,
    CASTLE_9 = 12,
    BUY_50_GEMS = 13,
    BUY_100_GEMS = 14,
    BUY_240_GEMS = 15,
    BUY_375_GEMS = 16,
    BUY_665_GEMS = 17,
    BUY_1600_GEMS = 18,
    BUY_10_GEMS = 19,
    CASTLE_14 = 20,
    CASTLE_20 = 21,
    CASTLE_25 = 22,
}
