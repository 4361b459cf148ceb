/// <summary>
/// String constants for achievement and leaderboard ids, each with its display title, grouped in a
/// static class so callers pass the game service a named id instead of a literal. Any id must match
/// the one registered with the service, since this code only holds the text and never checks it.
/// Unlocks and score posts reach the right entry only through these values.
/// </summary>
public static class GPGSIds {
    public const string achievement_lord = "YOUR_ACHIEVEMENT_LORD_ID"; // Lord
    public const string achievement_slaughterer = "YOUR_ACHIEVEMENT_SLAUGHTERER_ID"; // Slaughterer
    public const string achievement_baron = "YOUR_ACHIEVEMENT_BARON_ID"; // Baron
    public const string achievement_i_have_to_save_and_live_well = "YOUR_ACHIEVEMENT_SAVE_AND_LIVE_WELL_ID"; // I have to save and live well
    public const string achievement_do_you_believe_in_resurrection = "YOUR_ACHIEVEMENT_RESURRECTION_ID"; // Do you believe in resurrection?
    public const string achievement_who_controls_the_battlefield = "YOUR_ACHIEVEMENT_BATTLEFIELD_ID"; // Who controls the battlefield
    public const string leaderboard_high_score = "YOUR_LEADERBOARD_HIGH_SCORE_ID"; // High score
    public const string achievement_collector = "YOUR_ACHIEVEMENT_COLLECTOR_ID"; // Collector
    public const string achievement_i_saw_the_end = "YOUR_ACHIEVEMENT_I_SAW_THE_END_ID"; // I saw the end
    public const string achievement_first_item_creation = "YOUR_ACHIEVEMENT_FIRST_ITEM_CREATION_ID"; // First item creation
}
