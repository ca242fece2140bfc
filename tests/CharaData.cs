/// <summary>Server answers for the chara area's tests.</summary>
public static class CharaData
{
    /// <summary>
    /// Builds one user character as JSON text in which every value is a quoted string. Three values
    /// are derived from id: character_id is 100+id, exchange_coin is 10*id, and the image paths use
    /// "Chara/c{id}". For example, Chara(3, 5, 2, 0, ...) gives id "3", character_id "103", level
    /// "5", potential_level_id "2", locked_flag "0" and exchange_coin "30". deck is spliced in
    /// unquoted, so the default "null" becomes a JSON null and any other value must already be
    /// valid JSON.
    /// </summary>
    public static string Chara(int id, int level, int potential, int locked, string gotAt, string deck = "null")
    {
        return "{\"id\":\"" + id + "\",\"got_at\":\"" + gotAt + "\",\"character_id\":\"" + (100 + id) + "\",\"species_id\":\"1\",\"job_id\":\"2\",\"base_job_id\":\"0\",\"job_image1\":\"Job/job2\","
            + "\"level\":\"" + level + "\",\"hitpoint\":\"100\",\"attack\":\"20\",\"defense\":\"10\",\"heal\":\"5\",\"agility\":\"7\",\"potential_level_id\":\"" + potential + "\",\"gift_id\":\"1\","
            + "\"locked_flag\":\"" + locked + "\",\"use_friend_flag\":\"0\",\"exchange_coin\":\"" + (10 * id) + "\",\"image1\":\"Chara/c" + id + "_1\",\"image2\":\"Chara/c" + id + "_2\",\"image3\":\"\",\"image4\":\"\",\"image5\":\"\","
            + "\"character_name\":\"Chara" + id + "\",\"skills\":null,\"user_deck_characters\":" + deck + "}";
    }

    /// <summary>
    /// Joins the ready-made character objects with commas inside the user_characters array. With no
    /// arguments the array is empty.
    /// </summary>
    public static string CharaList(params string[] charas)
    {
        return "{\"user_characters\":[" + string.Join(",", charas) + "]}";
    }

    /// <summary>
    /// Builds a user die with dice_id 200+id and up_level_coin 100*level. It has one face, whose
    /// actions are named "Slash{level}" and whose next-level actions are named "Slash{level+1}".
    /// For example, Dice(6, 2, 3, 0, 2) gives dice_id "206", job_id "2", up_level_coin "300", then
    /// Slash3 and Slash4. When jobId is not given, job_id is "0".
    /// </summary>
    public static string Dice(int id, int typeId, int level, int favorite, int jobId = 0)
    {
        return "{\"id\":\"" + id + "\",\"dice_id\":\"" + (200 + id) + "\",\"dice_type_id\":\"" + typeId + "\",\"name\":\"Dice" + id + "\",\"job_id\":\"" + jobId + "\",\"image1\":\"Dice/d" + id + "\",\"image2\":\"\","
            + "\"level\":\"" + level + "\",\"count\":\"1\",\"favorite_flag\":\"" + favorite + "\",\"up_level_coin\":\"" + (100 * level) + "\","
            + "\"numbers\":[{\"number\":\"1\",\"dice_number_id\":\"1\",\"actions\":[" + Action("Slash" + level) + "],\"next_level_actions\":[" + Action("Slash" + (level + 1)) + "]}]}";
    }

    /// <summary>
    /// Builds a fixed action object in which only the name varies; both action arrays of Dice use
    /// it.
    /// </summary>
    private static string Action(string name)
    {
        return "{\"action_id\":\"1\",\"battle_action_type_id\":\"1\",\"action_name\":\"" + name + "\",\"action_point\":\"1.5\",\"use_hp\":\"0\",\"turn_count\":\"0\"}";
    }

    /// <summary>
    /// Wraps the die objects in the user_dices array, in the same way as CharaList.
    /// </summary>
    public static string DiceList(params string[] dice)
    {
        return "{\"user_dices\":[" + string.Join(",", dice) + "]}";
    }

    /// <summary>
    /// Builds an item with item_id 300+id; count and locked_flag come from the arguments. For
    /// example, Item(1, 1, 2, 0) gives item_id "301", name "Item1", count "2" and locked_flag "0".
    /// </summary>
    public static string Item(int id, int typeId, int count, int locked)
    {
        return "{\"id\":\"" + id + "\",\"item_id\":\"" + (300 + id) + "\",\"item_type_id\":\"" + typeId + "\",\"item_effect_id\":\"1\",\"name\":\"Item" + id + "\",\"count\":\"" + count + "\",\"gacha_id\":\"0\",\"dice_id\":\"0\","
            + "\"gain_coin\":\"0\",\"exchange_coin\":\"50\",\"image1\":\"Item/i" + id + "\",\"description\":\"item " + id + "\",\"locked_flag\":\"" + locked + "\"}";
    }

    /// <summary>
    /// Wraps the item objects in the user_items array.
    /// </summary>
    public static string ItemList(params string[] items)
    {
        return "{\"user_items\":[" + string.Join(",", items) + "]}";
    }

    /// <summary>
    /// Builds one deck slot. Its own id is 10+order, dice_id is 200+userDiceId and the name is
    /// "Chara{userCharaId}". For example, DeckChara(2, 4, 5) gives id "12", order_no "2",
    /// user_character_id "4" and dice_id "205".
    /// </summary>
    public static string DeckChara(int order, int userCharaId, int userDiceId)
    {
        return "{\"id\":\"" + (10 + order) + "\",\"user_character_id\":\"" + userCharaId + "\",\"order_no\":\"" + order + "\",\"level\":\"5\",\"name\":\"Chara" + userCharaId + "\",\"image1\":\"\",\"image2\":\"\",\"image3\":\"\",\"image4\":\"\",\"image5\":\"\","
            + "\"user_dice_id\":\"" + userDiceId + "\",\"dice_id\":\"" + (200 + userDiceId) + "\",\"dice_level\":\"1\",\"dice_image1\":\"\",\"job_name\":\"Job\",\"job_id\":\"2\",\"job_image\":\"\",\"base_job_id\":\"0\",\"potential_level\":\"E\"}";
    }

    /// <summary>A deck's three slots with these user character ids (0: empty), each with die 5.</summary>
    public static string DeckLine(int a, int b, int c)
    {
        // Returns the three slots joined by commas with no brackets, so the result fits as one
        // argument to Decks, which adds the array brackets.
        return DeckChara(1, a, 5) + "," + DeckChara(2, b, 5) + "," + DeckChara(3, c, 5);
    }

    /// <summary>
    /// Turns each argument, a comma-joined list of slots, into one deck. A deck's id and name
    /// number follow its position counting from 1, so the second argument becomes id "2", "Deck2".
    /// </summary>
    public static string Decks(params string[] deckCharas)
    {
        string[] decks = new string[deckCharas.Length];
        for (int i = 0; i < decks.Length; i++)
            decks[i] = "{\"id\":\"" + (i + 1) + "\",\"user_id\":\"1\",\"name\":\"Deck" + (i + 1) + "\",\"created_at\":\"\",\"updated_at\":\"\",\"user_deck_characters\":[" + deckCharas[i] + "]}";
        // No arguments give an empty user_decks array; use_friend_character is always null.
        return "{\"user_decks\":[" + string.Join(",", decks) + "],\"use_friend_character\":null}";
    }

    /// <summary>A user character as the detail, status and ability board answers hold it.</summary>
    public static string UserChara(int id, int level, int locked)
    {
        // character_id is 100+id, the potential is fixed at id 2 ("D"), user_dice_id is fixed at
        // "5" and job_name is "Knight". Tests rename a copy with string Replace on "Chara{id}" and
        // "Knight".
        return "{\"id\":\"" + id + "\",\"character_id\":\"" + (100 + id) + "\",\"character_name\":\"Chara" + id + "\",\"job_id\":\"2\",\"base_job_id\":\"0\",\"job_name\":\"Knight\",\"job_image\":\"Job/job2\","
            + "\"level\":\"" + level + "\",\"character_type\":\"1\",\"hitpoint\":\"100\",\"attack\":\"20\",\"defense\":\"10\",\"heal\":\"5\",\"agility\":\"7\",\"potential_level_id\":\"2\",\"potential_level\":\"D\","
            + "\"user_dice_id\":\"5\",\"use_friend_flag\":\"0\",\"locked_flag\":\"" + locked + "\",\"description\":\"a knight\",\"sound4\":\"\",\"character_voice\":\"\",\"image1\":\"\",\"image2\":\"\",\"image3\":\"\",\"image4\":\"\",\"image5\":\"\"}";
    }

    /// <summary>An ability board: the centre square learned, ring one open with squares costing 10 stones, ring two after it.</summary>
    public static string Abilityboard(int stones, int userCharacterId)
    {
        // There are 17 squares: index 0 is the centre, indices 1 to 8 form round 2 and indices 9
        // to 16 form round 3.
        string[] squares = new string[17];
        for (int i = 0; i < 17; i++)
        {
            // For example, i=0 gives round 1, i=5 gives round 2 and i=9 gives round 3.
            int round = i == 0 ? 1 : i <= 8 ? 2 : 3;
            // Square ids run from 500 to 516. ability_type_id is 0 for the centre and 1 + i%5 for
            // the rest, so i=5 gives 1 and i=9 gives 5. Only the centre has learned_flag "1".
            squares[i] = "{\"id\":\"" + (500 + i) + "\",\"abilityboard_round\":\"" + round + "\",\"ability_type_id\":\"" + (i == 0 ? 0 : 1 + i % 5) + "\",\"ability_name\":\"Up" + i + "\",\"ability_stone\":\"10\",\"point\":\"3\","
                + "\"learned_flag\":\"" + (i == 0 ? 1 : 0) + "\",\"skill_name\":\"\",\"skill_description\":\"\"}";
        }
        // The text ends in "]}}" right after the last square, and a caller can replace that end to
        // append extra squares. The board's own learned_flag is followed by "abilities" rather
        // than "skill_name", which lets a Replace change only the squares' flags.
        return "{\"ability_stone\":\"" + stones + "\",\"user_character\":" + UserChara(userCharacterId, 5, 0) + ",\"abilityboard\":{\"id\":\"1\",\"user_character_id\":\"" + userCharacterId + "\",\"abilityboard_no\":\"1\","
            + "\"potential_level_id\":\"2\",\"ability_level\":\"1\",\"learned_flag\":\"0\",\"abilities\":[" + string.Join(",", squares) + "]}}";
    }
}
