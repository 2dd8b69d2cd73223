/*
 * Holds a set of string keys as public static string fields, one field per key, grouped by name
 * prefix: tutorial, tips, menu buttons, level names, abilities, cutscenes, input actions, the
 * level editor, achievements, credit roles, cloud saves and graphics options. Reading a field such
 * as LEKeys.btn_back yields its key string, and going through the field instead of a literal means
 * a misspelt field name fails to compile. The class runs no logic and needs no call order. Its
 * only state is these fields, whose initializers run once before any field is first read.
 */
using LocalizationEditor;
using UnityEngine;
using UnityEngine.UI;

namespace LocalizationEditor
{
    /// <summary>
    /// The class is not static and declares no constructor, so the compiler supplies a public
    /// parameterless one. An instance can be created but carries nothing, because every member is
    /// static and is reached through the type name.
    /// </summary>
    public class LEKeys
    {

        /// <summary>
        /// These fields are static but neither const nor readonly, so each value is read at run
        /// time. That means none can serve as a switch case label or attribute argument. Any
        /// assignment such as LEKeys.tutorial_1_btn_tap = "x" changes the string every later reader
        /// gets for as long as the process runs. In this group the value is the field's own name,
        /// so LEKeys.tutorial_2_start evaluates to "tutorial_2_start".
        /// </summary>
        public static string tutorial_1_btn_tap = "tutorial_1_btn_tap";
        public static string tutorial_2_start = "tutorial_2_start";
        public static string tutorial_3_slide_finger = "tutorial_3_slide_finger";
        public static string tutorial_4_ability_ref = "tutorial_4_ability_ref";
        public static string tutorial_5_tap_crystal = "tutorial_5_tap_crystal";
        public static string tutorial_6_congrats = "tutorial_6_congrats";
        public static string tutorial_7_reset = "tutorial_7_reset";
        public static string tutorial_8_end = "tutorial_8_end";
        /// <summary>
        /// Keys with the btn_ prefix are separate strings from the editor_btn_ keys further down.
        /// For example, btn_cancel and editor_btn_cancel are two distinct keys, and so are btn_play
        /// and editor_btn_play.
        /// </summary>
        public static string btn_back = "btn_back";
        /// <summary>
        /// sound_fx and music carry no btn_ prefix, so they are different strings from btn_audio,
        /// which is declared with the other option buttons.
        /// </summary>
        public static string sound_fx = "sound_fx";
        public static string music = "music";
        public static string loading = "loading";
        /// <summary>
        /// tip_1 to tip_10 here, plus tip_11 and tip_12 declared further down, cover every number
        /// from 1 to 12 with no gap. A string built as "tip_" + n therefore equals one of these
        /// values for n = 1 to 12. For n = 0 or n = 13 it equals none of them.
        /// </summary>
        public static string tip_1 = "tip_1";
        public static string tip_2 = "tip_2";
        public static string tip_3 = "tip_3";
        public static string tip_4 = "tip_4";
        public static string tip_5 = "tip_5";
        public static string tip_6 = "tip_6";
        public static string tip_7 = "tip_7";
        public static string tip_8 = "tip_8";
        public static string tip_9 = "tip_9";
        public static string tip_10 = "tip_10";
        /// <summary>
        /// btn_credits and btn_options are different strings from the unprefixed credits and
        /// options keys declared after the credit roles.
        /// </summary>
        public static string btn_play = "btn_play";
        public static string btn_credits = "btn_credits";
        public static string btn_editor = "btn_editor";
        public static string btn_exit = "btn_exit";
        public static string btn_options = "btn_options";
        /// <summary>
        /// The six lvl_info_ keys differ only by their suffix. Nothing in this class links one of
        /// them to a particular level or mode, so the reader of the field has to make that choice.
        /// </summary>
        public static string lvl_info_boss = "lvl_info_boss";
        public static string lvl_info_all_completed = "lvl_info_all_completed";
        public static string lvl_info_normal_not = "lvl_info_normal_not";
        public static string lvl_info_normal_only = "lvl_info_normal_only";
        public static string lvl_info_compl_survival = "lvl_info_compl_survival";
        public static string lvl_info_normal_to_time = "lvl_info_normal_to_time";
        public static string btn_close = "btn_close";
        public static string ability_upgrade_info = "ability_upgrade_info";
        public static string lvl_select = "lvl_select";
        public static string txt_mission = "txt_mission";
        public static string btn_upgrades = "btn_upgrades";
        /// <summary>
        /// txt_ability_name and txt_ability_description are separate from the per-ability keys
        /// below. Those follow the pattern ability_&lt;word&gt;_name and
        /// ability_&lt;word&gt;_description.
        /// </summary>
        public static string txt_ability_name = "txt_ability_name";
        public static string txt_ability_description = "txt_ability_description";
        /// <summary>
        /// lvl_1_name to lvl_24_name follow lvl_&lt;n&gt;_name, so for n = 7 the string is
        /// "lvl_7_name". All 24 numbers are present, although lvl_21_name is declared after
        /// lvl_24_name.
        /// </summary>
        public static string lvl_1_name = "lvl_1_name";
        public static string lvl_2_name = "lvl_2_name";
        public static string lvl_3_name = "lvl_3_name";
        public static string lvl_4_name = "lvl_4_name";
        public static string lvl_5_name = "lvl_5_name";
        public static string lvl_6_name = "lvl_6_name";
        public static string lvl_7_name = "lvl_7_name";
        public static string lvl_8_name = "lvl_8_name";
        public static string lvl_9_name = "lvl_9_name";
        public static string lvl_10_name = "lvl_10_name";
        public static string lvl_11_name = "lvl_11_name";
        public static string lvl_12_name = "lvl_12_name";
        public static string lvl_13_name = "lvl_13_name";
        public static string lvl_14_name = "lvl_14_name";
        public static string lvl_15_name = "lvl_15_name";
        public static string lvl_16_name = "lvl_16_name";
        public static string lvl_17_name = "lvl_17_name";
        public static string lvl_18_name = "lvl_18_name";
        public static string lvl_19_name = "lvl_19_name";
        public static string lvl_20_name = "lvl_20_name";
        public static string lvl_22_name = "lvl_22_name";
        public static string lvl_23_name = "lvl_23_name";
        public static string lvl_24_name = "lvl_24_name";
        /// <summary>
        /// Declaration order does not affect reading a field by name. It only sets the order in
        /// which the static initializers run, and each initializer here is an independent literal,
        /// so moving a line changes no value.
        /// </summary>
        public static string lvl_21_name = "lvl_21_name";
        /// <summary>
        /// Eight abilities each have a _name and a _description key built on one word: vitality,
        /// health, attractiveness, agility, vigour, fluidity, bounce and efficiency. For efficiency
        /// the pair is "ability_efficiency_name" and "ability_efficiency_description".
        /// </summary>
        public static string ability_vitality_name = "ability_vitality_name";
        public static string ability_vitality_description = "ability_vitality_description";
        public static string ability_health_name = "ability_health_name";
        public static string ability_health_description = "ability_health_description";
        public static string ability_attractiveness_name = "ability_attractiveness_name";
        public static string ability_attractiveness_description = "ability_attractiveness_description";
        public static string ability_agility_name = "ability_agility_name";
        public static string ability_agility_description = "ability_agility_description";
        public static string ability_vigour_name = "ability_vigour_name";
        public static string ability_vigour_description = "ability_vigour_description";
        public static string ability_fluidity_name = "ability_fluidity_name";
        public static string ability_fluidity_description = "ability_fluidity_description";
        public static string ability_bounce_name = "ability_bounce_name";
        public static string ability_bounce_description = "ability_bounce_description";
        public static string ability_efficiency_name = "ability_efficiency_name";
        public static string ability_efficiency_description = "ability_efficiency_description";
        /// <summary>
        /// lvl_id has no number. A plain prefix test on "lvl_" would match it, along with
        /// lvl_select, the lvl_info_ keys and the numbered level names.
        /// </summary>
        public static string lvl_id = "lvl_id";
        /// <summary>
        /// tutorial_first_crystal sits outside the numbered tutorial_&lt;n&gt;_ sequence, so it
        /// cannot be produced by counting through those steps.
        /// </summary>
        public static string tutorial_first_crystal = "tutorial_first_crystal";
        /// <summary>
        /// btn_next and btn_next_mode are distinct strings. A prefix test on "btn_next" matches
        /// both of them.
        /// </summary>
        public static string btn_retry = "btn_retry";
        public static string btn_next = "btn_next";
        public static string btn_next_mode = "btn_next_mode";
        public static string btn_resume = "btn_resume";
        /// <summary>
        /// btn_audio, btn_language and btn_controls are plain keys. The language choices themselves
        /// are the btn_english, btn_french and btn_russian keys declared later.
        /// </summary>
        public static string btn_audio = "btn_audio";
        public static string btn_language = "btn_language";
        public static string btn_controls = "btn_controls";
        public static string btn_skip = "btn_skip";
        /// <summary>
        /// Intro cutscene keys are numbered 1 to 12, but the group also has cutscene_intro_6_5 and
        /// cutscene_intro_7b, fourteen keys in all. A loop building "cutscene_intro_" + n over
        /// whole numbers reaches only twelve of them and never the two extras.
        /// </summary>
        public static string cutscene_intro_1 = "cutscene_intro_1";
        public static string cutscene_intro_2 = "cutscene_intro_2";
        public static string cutscene_intro_3 = "cutscene_intro_3";
        public static string cutscene_intro_4 = "cutscene_intro_4";
        public static string cutscene_intro_5 = "cutscene_intro_5";
        public static string cutscene_intro_6_5 = "cutscene_intro_6_5";
        public static string cutscene_intro_6 = "cutscene_intro_6";
        public static string cutscene_intro_7 = "cutscene_intro_7";
        public static string cutscene_intro_7b = "cutscene_intro_7b";
        public static string cutscene_intro_8 = "cutscene_intro_8";
        public static string cutscene_intro_9 = "cutscene_intro_9";
        public static string cutscene_intro_10 = "cutscene_intro_10";
        public static string cutscene_intro_11 = "cutscene_intro_11";
        public static string cutscene_intro_12 = "cutscene_intro_12";
        /// <summary>
        /// Chapter cutscenes use cutscene_&lt;chapter&gt;_&lt;step&gt;. Chapter 1 has steps 1 to 3,
        /// chapter 2 has steps 1 to 5 and chapter 3 has steps 1 to 3, eleven keys in all.
        /// </summary>
        public static string cutscene_1_1 = "cutscene_1_1";
        public static string cutscene_1_2 = "cutscene_1_2";
        public static string cutscene_1_3 = "cutscene_1_3";
        public static string cutscene_2_1 = "cutscene_2_1";
        public static string cutscene_2_2 = "cutscene_2_2";
        public static string cutscene_2_3 = "cutscene_2_3";
        public static string cutscene_2_4 = "cutscene_2_4";
        public static string cutscene_2_5 = "cutscene_2_5";
        public static string cutscene_3_1 = "cutscene_3_1";
        public static string cutscene_3_2 = "cutscene_3_2";
        public static string cutscene_3_3 = "cutscene_3_3";
        /// <summary>
        /// cutscene_final_05 has a leading zero. Formatting the number 5 gives "cutscene_final_5",
        /// which no field here holds, because every other step-5 key carries a bad or good suffix.
        /// </summary>
        public static string cutscene_final_05 = "cutscene_final_05";
        public static string cutscene_final_1 = "cutscene_final_1";
        public static string cutscene_final_2 = "cutscene_final_2";
        public static string cutscene_final_3 = "cutscene_final_3";
        /// <summary>
        /// The bad branch has 4bad, 5bad, 6bad and 7bad, plus 5badB and 5badC. C# string equality
        /// is case-sensitive by default, so "cutscene_final_5badb" matches neither of the
        /// capitalised keys.
        /// </summary>
        public static string cutscene_final_4bad = "cutscene_final_4bad";
        public static string cutscene_final_5bad = "cutscene_final_5bad";
        public static string cutscene_final_5badB = "cutscene_final_5badB";
        public static string cutscene_final_5badC = "cutscene_final_5badC";
        public static string cutscene_final_6bad = "cutscene_final_6bad";
        public static string cutscene_final_7bad = "cutscene_final_7bad";
        /// <summary>
        /// The good branch runs from 5good to 11good, seven keys. It starts at step 5, a step the
        /// bad branch also has.
        /// </summary>
        public static string cutscene_final_5good = "cutscene_final_5good";
        public static string cutscene_final_6good = "cutscene_final_6good";
        public static string cutscene_final_7good = "cutscene_final_7good";
        public static string cutscene_final_8good = "cutscene_final_8good";
        public static string cutscene_final_9good = "cutscene_final_9good";
        public static string cutscene_final_10good = "cutscene_final_10good";
        public static string cutscene_final_11good = "cutscene_final_11good";
        /// <summary>
        /// cutscene_final_tutorial_badending combines the tutorial and badending words in one key
        /// and has no step number.
        /// </summary>
        public static string cutscene_final_tutorial_badending = "cutscene_final_tutorial_badending";
        /// <summary>
        /// The action keys moveleft, moveright, moveup, movedown, jumpconfirm, smash, backdeselect,
        /// changegamestate, showupgradesandskinswindow and upgradeability are all lowercase with no
        /// underscores. Joining their words with "_" therefore gives a string that matches none of
        /// them.
        /// </summary>
        public static string moveleft = "moveleft";
        public static string moveright = "moveright";
        public static string moveup = "moveup";
        public static string movedown = "movedown";
        public static string jumpconfirm = "jumpconfirm";
        public static string smash = "smash";
        public static string backdeselect = "backdeselect";
        public static string changegamestate = "changegamestate";
        /// <summary>
        /// btn_default sits among the action keys but keeps the btn_ prefix and underscore form of
        /// the other buttons.
        /// </summary>
        public static string btn_default = "btn_default";
        public static string showupgradesandskinswindow = "showupgradesandskinswindow";
        public static string upgradeability = "upgradeability";
        public static string btn_assign = "btn_assign";
        public static string btn_cancel = "btn_cancel";
        /// <summary>
        /// keyboard and genericcontroller use the same lowercase, no-underscore form as the action
        /// keys above.
        /// </summary>
        public static string keyboard = "keyboard";
        public static string genericcontroller = "genericcontroller";
        /// <summary>
        /// Editor keys use editor_ followed by btn_, txt_ or chk_, such as editor_btn_my_levels.
        /// </summary>
        public static string editor_btn_my_levels = "editor_btn_my_levels";
        public static string editor_btn_community = "editor_btn_community";
        public static string editor_btn_local = "editor_btn_local";
        public static string editor_btn_new = "editor_btn_new";
        public static string editor_btn_exit = "editor_btn_exit";
        public static string editor_txt_username = "editor_txt_username";
        public static string editor_btn_change = "editor_btn_change";
        public static string editor_btn_upload = "editor_btn_upload";
        public static string editor_btn_remove = "editor_btn_remove";
        public static string editor_btn_download = "editor_btn_download";
        public static string editor_btn_rate = "editor_btn_rate";
        public static string editor_btn_delete = "editor_btn_delete";
        public static string editor_btn_config = "editor_btn_config";
        public static string editor_btn_edit = "editor_btn_edit";
        public static string editor_btn_play = "editor_btn_play";
        public static string editor_txt_description = "editor_txt_description";
        public static string editor_btn_ok = "editor_btn_ok";
        public static string editor_btn_cancel = "editor_btn_cancel";
        public static string editor_txt_usernamedesc = "editor_txt_usernamedesc";
        /// <summary>
        /// ediitor_txt_levelname keeps that spelling in its value as well. A search for the
        /// "editor_" prefix therefore does not find it.
        /// </summary>
        public static string ediitor_txt_levelname = "ediitor_txt_levelname";
        public static string editor_txt_leveldescription = "editor_txt_leveldescription";
        public static string editor_txt_music = "editor_txt_music";
        public static string editor_txt_sortby = "editor_txt_sortby";
        /// <summary>
        /// The chk_ keys are editor_chk_rating and editor_chk_difficulty here, and
        /// editor_chk_scale, editor_chk_snap and editor_chk_groupselect further down, five in all.
        /// </summary>
        public static string editor_chk_rating = "editor_chk_rating";
        public static string editor_chk_difficulty = "editor_chk_difficulty";
        public static string editor_txt_filterby = "editor_txt_filterby";
        public static string editor_txt_author = "editor_txt_author";
        /// <summary>
        /// editor_btn_shape, editor_btn_object, editor_btn_outlines and editor_btn_blobs are
        /// single-word button keys.
        /// </summary>
        public static string editor_btn_shape = "editor_btn_shape";
        public static string editor_btn_object = "editor_btn_object";
        public static string editor_btn_outlines = "editor_btn_outlines";
        public static string editor_btn_blobs = "editor_btn_blobs";
        public static string editor_txt_create = "editor_txt_create";
        public static string editor_btn_snaptowall = "editor_btn_snaptowall";
        public static string editor_chk_scale = "editor_chk_scale";
        public static string editor_chk_snap = "editor_chk_snap";
        public static string editor_chk_groupselect = "editor_chk_groupselect";
        public static string editor_btn_save = "editor_btn_save";
        public static string editor_btn_lobby = "editor_btn_lobby";
        public static string editor_btn_playfromhere = "editor_btn_playfromhere";
        /// <summary>
        /// editor_txt_hintpen shares its last word with editor_btn_pen, and editor_txt_hinteraser
        /// shares its last word with editor_btn_eraser. editor_txt_hintrect has the word rect,
        /// while the matching-position button key is editor_btn_box.
        /// </summary>
        public static string editor_txt_hintpen = "editor_txt_hintpen";
        public static string editor_txt_hintrect = "editor_txt_hintrect";
        public static string editor_txt_hinteraser = "editor_txt_hinteraser";
        public static string editor_btn_accept = "editor_btn_accept";
        public static string editor_btn_pen = "editor_btn_pen";
        public static string editor_btn_box = "editor_btn_box";
        public static string editor_btn_eraser = "editor_btn_eraser";
        public static string editor_txt_roundedamount = "editor_txt_roundedamount";
        public static string editor_btn_clear = "editor_btn_clear";
        /// <summary>
        /// editor_txt_hintoutline and editor_btn_fill do not share a word, unlike the pen and
        /// eraser keys.
        /// </summary>
        public static string editor_txt_hintoutline = "editor_txt_hintoutline";
        public static string editor_btn_fill = "editor_btn_fill";
        /// <summary>
        /// editor_txt_hintblobgrid, editor_txt_hintblobfree, editor_txt_hintblobfree2 and
        /// editor_txt_hintbloberase share their endings with editor_btn_blobgrid,
        /// editor_btn_blobfree, editor_btn_blobfree2 and editor_btn_bloberase just below.
        /// </summary>
        public static string editor_txt_hintblobgrid = "editor_txt_hintblobgrid";
        public static string editor_txt_hintblobfree = "editor_txt_hintblobfree";
        public static string editor_txt_hintblobfree2 = "editor_txt_hintblobfree2";
        public static string editor_txt_hintbloberase = "editor_txt_hintbloberase";
        public static string editor_btn_blobgrid = "editor_btn_blobgrid";
        public static string editor_btn_blobfree = "editor_btn_blobfree";
        public static string editor_btn_blobfree2 = "editor_btn_blobfree2";
        public static string editor_btn_bloberase = "editor_btn_bloberase";
        /// <summary>
        /// editor_btn_yes and editor_btn_no are separate strings from btn_yes and btn_no, which are
        /// declared near the end of the class.
        /// </summary>
        public static string editor_txt_uisize = "editor_txt_uisize";
        public static string editor_btn_yes = "editor_btn_yes";
        public static string editor_btn_no = "editor_btn_no";
        public static string editor_btn_stop = "editor_btn_stop";
        public static string editor_btn_thumbnail = "editor_btn_thumbnail";
        public static string editor_btn_retry = "editor_btn_retry";
        public static string editor_btn_animate = "editor_btn_animate";
        /// <summary>
        /// editor_txt_hintgroup, editor_btn_groupadd, editor_btn_groupremove and editor_txt_members
        /// share the group theme. editor_btn_groupedit and editor_txt_group come later in the
        /// class.
        /// </summary>
        public static string editor_txt_hintgroup = "editor_txt_hintgroup";
        public static string editor_btn_groupadd = "editor_btn_groupadd";
        public static string editor_btn_groupremove = "editor_btn_groupremove";
        public static string editor_txt_members = "editor_txt_members";
        public static string editor_txt_failedtoconnect = "editor_txt_failedtoconnect\t";
        public static string editor_txt_thanksrate = "editor_txt_thanksrate";
        /// <summary>
        /// Confirmation keys use two word orders: confirm as a suffix, as in
        /// editor_txt_applyoutlineconfirm, and confirm_ as an infix, as in editor_txt_confirm_save.
        /// A single pattern will not match all of them.
        /// </summary>
        public static string editor_txt_applyoutlineconfirm = "editor_txt_applyoutlineconfirm";
        public static string editor_txt_outlineremoveconfirm = "editor_txt_outlineremoveconfirm";
        public static string editor_txt_confirm_save = "editor_txt_confirm_save";
        public static string editor_txt_usernameupdated = "editor_txt_usernameupdated";
        public static string editor_txt_nametaken = "editor_txt_nametaken";
        public static string editor_txt_usernameshort = "editor_txt_usernameshort";
        public static string editor_txt_leveluploadremoved = "editor_txt_leveluploadremoved";
        public static string editor_txt_confirm_removeupload = "editor_txt_confirm_removeupload";
        public static string editor_txt_leveldownloaded = "editor_txt_leveldownloaded";
        public static string editor_txt_leveluploadsuccess = "editor_txt_leveluploadsuccess";
        public static string editor_txt_failedtoupload = "editor_txt_failedtoupload";
        public static string editor_txt_confirm_uploadlevel = "editor_txt_confirm_uploadlevel";
        public static string editor_txt_confirm_deletelevel = "editor_txt_confirm_deletelevel";
        /// <summary>
        /// The five keys editor_txt_status, editor_txt_statuspendingapproval,
        /// editor_txt_statusaccepted, editor_txt_statusrejected and editor_txt_statusreason all
        /// start with "editor_txt_status", so a prefix test on that string matches all five.
        /// </summary>
        public static string editor_txt_status = "editor_txt_status";
        public static string editor_txt_statuspendingapproval = "editor_txt_statuspendingapproval";
        public static string editor_txt_statusaccepted = "editor_txt_statusaccepted";
        public static string editor_txt_statusrejected = "editor_txt_statusrejected";
        public static string editor_txt_statusreason = "editor_txt_statusreason";
        public static string editor_txt_by = "editor_txt_by";
        public static string editor_btn_clone = "editor_btn_clone\t";
        /// <summary>
        /// From editor_txt_color to editor_txt_group the editor_txt_ keys are single words, such as
        /// water, collider or slippery. editor_btn_groupedit follows them as a button key.
        /// </summary>
        public static string editor_txt_color = "editor_txt_color";
        public static string editor_txt_object = "editor_txt_object";
        public static string editor_txt_water = "editor_txt_water";
        public static string editor_txt_collider = "editor_txt_collider";
        public static string editor_txt_collision = "editor_txt_collision";
        public static string editor_txt_trigger = "editor_txt_trigger";
        public static string editor_txt_slippery = "editor_txt_slippery";
        public static string editor_txt_group = "editor_txt_group";
        public static string editor_btn_groupedit = "editor_btn_groupedit";
        /// <summary>
        /// In the fog group, editor_txt_fog_color has an underscore inside its word while
        /// editor_txt_minfogdist and editor_txt_maxfogdist have none.
        /// </summary>
        public static string editor_txt_fogsettings = "editor_txt_fogsettings";
        public static string editor_txt_fog_color = "editor_txt_fog_color";
        public static string editor_txt_minfogdist = "editor_txt_minfogdist";
        public static string editor_txt_maxfogdist = "editor_txt_maxfogdist";
        /// <summary>
        /// The trigger group combines txt_ and btn_ keys: buttontrigger, target and autoresettime
        /// are txt_ keys, while autoreset and resettarget are btn_ keys.
        /// </summary>
        public static string editor_txt_buttontrigger = "editor_txt_buttontrigger";
        public static string editor_txt_target = "editor_txt_target";
        public static string editor_btn_autoreset = "editor_btn_autoreset";
        public static string editor_btn_resettarget = "editor_btn_resettarget";
        public static string editor_txt_autoresettime = "editor_txt_autoresettime";
        /// <summary>
        /// editor_txt_shape and editor_txt_fill are separate strings from editor_btn_shape and
        /// editor_btn_fill declared earlier, even though they share the final word.
        /// </summary>
        public static string editor_txt_shape = "editor_txt_shape";
        public static string editor_txt_fill = "editor_txt_fill";
        public static string editor_btn_editshape = "editor_btn_editshape";
        public static string editor_btn_shapesmooth = "editor_btn_shapesmooth";
        /// <summary>
        /// editor_txt_spin and editor_txt_spin_speed differ only by the _speed suffix. An exact
        /// comparison tells them apart, but a prefix test on "editor_txt_spin" matches both.
        /// </summary>
        public static string editor_txt_physics = "editor_txt_physics";
        public static string editor_txt_animated = "editor_txt_animated";
        public static string editor_txt_mass = "editor_txt_mass";
        public static string editor_txt_fixedangle = "editor_txt_fixedangle";
        public static string editor_txt_spin = "editor_txt_spin";
        public static string editor_txt_spin_speed = "editor_txt_spin_speed";
        /// <summary>
        /// The camera group mixes editor_btn_area with txt_ keys for zoom, onlyzoom, offsetx and
        /// offsety.
        /// </summary>
        public static string editor_txt_camera = "editor_txt_camera";
        public static string editor_btn_area = "editor_btn_area";
        public static string editor_txt_zoom = "editor_txt_zoom";
        public static string editor_txt_onlyzoom = "editor_txt_onlyzoom";
        public static string editor_txt_offsetx = "editor_txt_offsetx";
        public static string editor_txt_offsety = "editor_txt_offsety";
        /// <summary>
        /// editor_txt_animator is followed by the single-word keys editor_txt_forward,
        /// editor_txt_auto and editor_txt_loop.
        /// </summary>
        public static string editor_txt_animator = "editor_txt_animator";
        public static string editor_txt_forward = "editor_txt_forward";
        public static string editor_txt_auto = "editor_txt_auto";
        public static string editor_txt_loop = "editor_txt_loop";
        /// <summary>
        /// The trap and enemy keys keep the editor_txt_ form. editor_txt_start_reversed is the only
        /// one in this run with an underscore inside its word.
        /// </summary>
        public static string editor_txt_trap = "editor_txt_trap";
        public static string editor_txt_instantdeath = "editor_txt_instantdeath";
        public static string editor_txt_affectenemies = "editor_txt_affectenemies";
        public static string editor_txt_enemy = "editor_txt_enemy";
        public static string editor_txt_flipped = "editor_txt_flipped";
        public static string editor_txt_start_reversed = "editor_txt_start_reversed";
        /// <summary>
        /// editor_txt_force_field and editor_txt_force differ only by the _field suffix, so a
        /// prefix test on "editor_txt_force" matches both.
        /// </summary>
        public static string editor_txt_force_field = "editor_txt_force_field";
        public static string editor_txt_force = "editor_txt_force";
        public static string editor_txt_angle = "editor_txt_angle";
        /// <summary>
        /// Ten panel keys follow editor_txt_panel_&lt;name&gt;: lights, platforms, background,
        /// nature, traps, enemies, special, lab, pipes and sfx.
        /// </summary>
        public static string editor_txt_panel_lights = "editor_txt_panel_lights";
        public static string editor_txt_panel_platforms = "editor_txt_panel_platforms";
        public static string editor_txt_panel_background = "editor_txt_panel_background";
        public static string editor_txt_panel_nature = "editor_txt_panel_nature";
        public static string editor_txt_panel_traps = "editor_txt_panel_traps";
        public static string editor_txt_panel_enemies = "editor_txt_panel_enemies";
        public static string editor_txt_panel_special = "editor_txt_panel_special";
        public static string editor_txt_panel_lab = "editor_txt_panel_lab";
        public static string editor_txt_panel_pipes = "editor_txt_panel_pipes";
        public static string editor_txt_panel_sfx = "editor_txt_panel_sfx";
        public static string editor_btn_load = "editor_btn_load";
        /// <summary>
        /// The first achievement set uses achievement_&lt;id&gt;_name and
        /// achievement_&lt;id&gt;_description. It has 19 name keys followed by 19 description keys,
        /// with unbox_therapist listed first among the descriptions instead of last.
        /// </summary>
        public static string achievement_bad_ending_name = "achievement_bad_ending_name";
        public static string achievement_good_ending_name = "achievement_good_ending_name";
        public static string achievement_evolution_step_1_name = "achievement_evolution_step_1_name";
        public static string achievement_evolution_step_2_name = "achievement_evolution_step_2_name";
        public static string achievement_evolution_step_3_name = "achievement_evolution_step_3_name";
        public static string achievement_evolution_step_4_name = "achievement_evolution_step_4_name";
        public static string achievement_the_boss_name = "achievement_the_boss_name";
        public static string achievement_collector_name = "achievement_collector_name";
        public static string achievement_survivor_name = "achievement_survivor_name";
        public static string achievement_speed_demon_name = "achievement_speed_demon_name";
        public static string achievement_disguise_master_name = "achievement_disguise_master_name";
        public static string achievement_loyal_guard_name = "achievement_loyal_guard_name";
        public static string achievement_megalosaurus_name = "achievement_megalosaurus_name";
        public static string achievement_mantodeus_name = "achievement_mantodeus_name";
        public static string achievement_the_professor_name = "achievement_the_professor_name";
        public static string achievement_smash_machine_1_name = "achievement_smash_machine_1_name";
        public static string achievement_smash_machine_2_name = "achievement_smash_machine_2_name";
        public static string achievement_smash_machine_3_name = "achievement_smash_machine_3_name";
        public static string achievement_unbox_therapist_name = "achievement_unbox_therapist_name";
        public static string achievement_unbox_therapist_description = "achievement_unbox_therapist_description";
        public static string achievement_bad_ending_description = "achievement_bad_ending_description";
        public static string achievement_good_ending_description = "achievement_good_ending_description";
        public static string achievement_evolution_step_1_description = "achievement_evolution_step_1_description";
        public static string achievement_evolution_step_2_description = "achievement_evolution_step_2_description";
        public static string achievement_evolution_step_3_description = "achievement_evolution_step_3_description";
        public static string achievement_evolution_step_4_description = "achievement_evolution_step_4_description";
        public static string achievement_the_boss_description = "achievement_the_boss_description";
        public static string achievement_collector_description = "achievement_collector_description";
        public static string achievement_survivor_description = "achievement_survivor_description";
        public static string achievement_speed_demon_description = "achievement_speed_demon_description";
        public static string achievement_disguise_master_description = "achievement_disguise_master_description";
        public static string achievement_loyal_guard_description = "achievement_loyal_guard_description";
        public static string achievement_megalosaurus_description = "achievement_megalosaurus_description";
        public static string achievement_mantodeus_description = "achievement_mantodeus_description";
        public static string achievement_the_professor_description = "achievement_the_professor_description";
        public static string achievement_smash_machine_1_description = "achievement_smash_machine_1_description";
        public static string achievement_smash_machine_2_description = "achievement_smash_machine_2_description";
        public static string achievement_smash_machine_3_description = "achievement_smash_machine_3_description";
        /// <summary>
        /// The credit-role keys from game_testers to copywriter have no group prefix, so the field
        /// names alone separate them from the other groups.
        /// </summary>
        public static string game_testers = "game_testers";
        public static string thank_note = "thank_note";
        public static string special_thanks = "special_thanks";
        public static string rights_reserved = "rights_reserved";
        public static string game_design = "game_design";
        public static string art = "art";
        public static string level_environment_design = "level_environment_design";
        public static string programming = "programming";
        public static string story = "story";
        public static string sound_music = "sound_music";
        public static string mixing_engineer = "mixing_engineer";
        public static string recording_studio = "recording_studio";
        public static string voice_acting = "voice_acting";
        public static string production_manager = "production_manager";
        public static string production_coordinator = "production_coordinator";
        public static string community_coordinator = "community_coordinator";
        public static string copywriter = "copywriter";
        /// <summary>
        /// credits and options are plain words, distinct from btn_credits and btn_options.
        /// </summary>
        public static string credits = "credits";
        public static string options = "options";
        /// <summary>
        /// The three mode buttons are btn_normal, btn_timetrial and btn_survival.
        /// </summary>
        public static string btn_normal = "btn_normal";
        public static string btn_timetrial = "btn_timetrial";
        public static string btn_survival = "btn_survival";
        /// <summary>
        /// Exactly three language button keys are declared: btn_english, btn_french and
        /// btn_russian.
        /// </summary>
        public static string btn_english = "btn_english";
        public static string btn_french = "btn_french";
        public static string btn_russian = "btn_russian";
        /// <summary>
        /// end_game_complete and end_game_time share the end_game_ prefix.
        /// </summary>
        public static string end_game_complete = "end_game_complete";
        public static string end_game_time = "end_game_time";
        public static string btn_challenge = "btn_challenge";
        /// <summary>
        /// tip_11 continues the tip_ numbering from tip_10.
        /// </summary>
        public static string tip_11 = "tip_11";
        /// <summary>
        /// The second achievement set has three keys for each of its 18 ids. For detective they are
        /// "achievement_detective_name", "achievement_detective_desc" and
        /// "achievement_detective_desc_unlocked". The short _desc ending means none of these equals
        /// a first-set key ending in _description.
        /// </summary>
        public static string achievement_detective_name = "achievement_detective_name";
        public static string achievement_detective_desc = "achievement_detective_desc";
        public static string achievement_detective_desc_unlocked = "achievement_detective_desc_unlocked";
        public static string achievement_treasurehunter_name = "achievement_treasurehunter_name";
        public static string achievement_treasurehunter_desc = "achievement_treasurehunter_desc";
        public static string achievement_treasurehunter_desc_unlocked = "achievement_treasurehunter_desc_unlocked";
        public static string achievement_checkpoints_name = "achievement_checkpoints_name";
        public static string achievement_checkpoints_desc = "achievement_checkpoints_desc";
        public static string achievement_checkpoints_desc_unlocked = "achievement_checkpoints_desc_unlocked";
        public static string achievement_barky_name = "achievement_barky_name";
        public static string achievement_barky_desc = "achievement_barky_desc";
        public static string achievement_barky_desc_unlocked = "achievement_barky_desc_unlocked";
        public static string achievement_lilstomper_name = "achievement_lilstomper_name";
        public static string achievement_lilstomper_desc = "achievement_lilstomper_desc";
        public static string achievement_lilstomper_desc_unlocked = "achievement_lilstomper_desc_unlocked";
        public static string achievement_exapod_name = "achievement_exapod_name";
        public static string achievement_exapod_desc = "achievement_exapod_desc";
        public static string achievement_exapod_desc_unlocked = "achievement_exapod_desc_unlocked";
        public static string achievement_ocopter_name = "achievement_ocopter_name";
        public static string achievement_ocopter_desc = "achievement_ocopter_desc";
        public static string achievement_ocopter_desc_unlocked = "achievement_ocopter_desc_unlocked";
        public static string achievement_muzzlefrog_name = "achievement_muzzlefrog_name";
        public static string achievement_muzzlefrog_desc = "achievement_muzzlefrog_desc";
        public static string achievement_muzzlefrog_desc_unlocked = "achievement_muzzlefrog_desc_unlocked";
        /// <summary>
        /// collector1 to collector3, survivor1 to survivor3 and speed1 to speed3 attach their
        /// number straight to the word. The first set's collector, survivor and speed_demon keys
        /// have no number, so they are different strings.
        /// </summary>
        public static string achievement_collector1_name = "achievement_collector1_name";
        public static string achievement_collector1_desc = "achievement_collector1_desc";
        public static string achievement_collector1_desc_unlocked = "achievement_collector1_desc_unlocked";
        public static string achievement_collector2_name = "achievement_collector2_name";
        public static string achievement_collector2_desc = "achievement_collector2_desc";
        public static string achievement_collector2_desc_unlocked = "achievement_collector2_desc_unlocked";
        public static string achievement_collector3_name = "achievement_collector3_name";
        public static string achievement_collector3_desc = "achievement_collector3_desc";
        public static string achievement_collector3_desc_unlocked = "achievement_collector3_desc_unlocked";
        public static string achievement_survivor1_name = "achievement_survivor1_name";
        public static string achievement_survivor1_desc = "achievement_survivor1_desc";
        public static string achievement_survivor1_desc_unlocked = "achievement_survivor1_desc_unlocked";
        public static string achievement_survivor2_name = "achievement_survivor2_name";
        public static string achievement_survivor2_desc = "achievement_survivor2_desc";
        public static string achievement_survivor2_desc_unlocked = "achievement_survivor2_desc_unlocked";
        public static string achievement_survivor3_name = "achievement_survivor3_name";
        public static string achievement_survivor3_desc = "achievement_survivor3_desc";
        public static string achievement_survivor3_desc_unlocked = "achievement_survivor3_desc_unlocked";
        public static string achievement_speed1_name = "achievement_speed1_name";
        public static string achievement_speed1_desc = "achievement_speed1_desc";
        public static string achievement_speed1_desc_unlocked = "achievement_speed1_desc_unlocked";
        public static string achievement_speed2_name = "achievement_speed2_name";
        public static string achievement_speed2_desc = "achievement_speed2_desc";
        public static string achievement_speed2_unlocked = "achievement_speed2_unlocked";
        public static string achievement_speed3_name = "achievement_speed3_name";
        public static string achievement_speed3_desc = "achievement_speed3_desc";
        public static string achievement_speed3_desc_unlocked = "achievement_speed3_desc_unlocked";
        public static string achievement_skins_name = "achievement_skins_name";
        public static string achievement_skins_desc = "achievement_skins_desc";
        public static string achievement_skins_desc_unlocked = "achievement_skins_desc_unlocked";
        /// <summary>
        /// The remaining _desc_unlocked keys have no _name or _desc partner declared in this class.
        /// Their ids, such as evolution1, boss1 or smashmachine1, are spelt differently from the
        /// first set's evolution_step_1, the_boss or smash_machine_1, so swapping a suffix on one
        /// key does not produce the other.
        /// </summary>
        public static string achievement_evolution1_desc_unlocked = "achievement_evolution1_desc_unlocked";
        public static string achievement_evolution2_desc_unlocked = "achievement_evolution2_desc_unlocked";
        public static string achievement_evolution3_desc_unlocked = "achievement_evolution3_desc_unlocked";
        public static string achievement_evolution4_desc_unlocked = "achievement_evolution4_desc_unlocked";
        public static string achievement_badend_desc_unlocked = "achievement_badend_desc_unlocked";
        public static string achievement_goodend_desc_unlocked = "achievement_goodend_desc_unlocked";
        public static string achievement_boss1_desc_unlocked = "achievement_boss1_desc_unlocked";
        public static string achievement_boss2_desc_unlocked = "achievement_boss2_desc_unlocked";
        public static string achievement_boss3_desc_unlocked = "achievement_boss3_desc_unlocked";
        public static string achievement_boss4_desc_unlocked = "achievement_boss4_desc_unlocked";
        public static string achievement_smashmachine1_desc_unlocked = "achievement_smashmachine1_desc_unlocked";
        public static string achievement_smashmachine2_desc_unlocked = "achievement_smashmachine2_desc_unlocked";
        public static string achievement_smashmachine3_desc_unlocked = "achievement_smashmachine3_desc_unlocked";
        public static string achievement_unboxartist_desc_unlocked = "achievement_unboxartist_desc_unlocked";
        public static string achievement_bosses_desc_unlocked = "achievement_bosses_desc_unlocked";
        /// <summary>
        /// tutorial_skin_button and tutorial_skin_info have the _pc variants declared further down.
        /// </summary>
        public static string tutorial_skin_button = "tutorial_skin_button";
        public static string tutorial_skin_info = "tutorial_skin_info";
        /// <summary>
        /// cloud_sync and btn_cloud are distinct strings. The save and load keys for the cloud
        /// follow below.
        /// </summary>
        public static string cloud_sync = "cloud_sync";
        public static string btn_cloud = "btn_cloud";

        /// <summary>
        /// The bare tip key has no number, so it differs from tip_1 to tip_12, and a test for
        /// equality with "tip" matches only this field.
        /// </summary>
        public static string tip = "tip";
        public static string btn_no = "btn_no";
        public static string btn_yes = "btn_yes";
        /// <summary>
        /// btn_reset_progress comes before txt_reset_confirm. The two share the reset word but have
        /// different prefixes.
        /// </summary>
        public static string btn_reset_progress = "btn_reset_progress";



        /// <summary>
        /// Cloud save and cloud load each have a btn_ key, a txt_confirm_ key and a failed key.
        /// Only saving also has a success key, txt_cloud_save_success.
        /// </summary>
        public static string btn_cloud_save = "btn_cloud_save";
        public static string btn_cloud_load = "btn_cloud_load";
        public static string txt_reset_confirm = "txt_reset_confirm";
        public static string txt_confirm_cloud_save = "txt_confirm_cloud_save";
        public static string txt_confirm_cloud_load = "txt_confirm_cloud_load";
        public static string txt_cloud_save_failed = "txt_cloud_save_failed";
        public static string txt_cloud_save_success = "txt_cloud_save_success";
        public static string txt_cloud_load_failed = "txt_cloud_load_failed";
        public static string btn_help = "btn_help";
        /// <summary>
        /// tip_12 is the highest tip number declared.
        /// </summary>
        public static string tip_12 = "tip_12";

        /// <summary>
        /// Six keys add _pc to an existing tutorial key: tutorial_1_btn_tap,
        /// tutorial_3_slide_finger, tutorial_5_tap_crystal, tutorial_7_reset, tutorial_skin_button
        /// and tutorial_skin_info. Appending "_pc" to any of those six gives the value of its
        /// variant. Appending it to tutorial_2_start gives a string no field holds.
        /// </summary>
        public static string tutorial_1_btn_tap_pc = "tutorial_1_btn_tap_pc";
        /// <summary>
        /// ability_level and levels are plain keys. levels is a different string from lvl_select
        /// and the lvl_ keys.
        /// </summary>
        public static string ability_level = "ability_level";
        public static string levels = "levels";
        public static string achievement_checkpoints_desc_unlocke = "achievement_checkpoints_desc_unlocke";

        public static string achievement_lilstomper_nam = "achievement_lilstomper_nam";
        public static string achievement_ocopter_desc_unlocke = "achievement_ocopter_desc_unlocke";

        public static string tutorial_3_slide_finger_pc = "tutorial_3_slide_finger_pc";
        public static string tutorial_5_tap_crystal_pc = "tutorial_5_tap_crystal_pc";


        public static string tutorial_7_reset_pc = "tutorial_7_reset_pc";
        public static string tutorial_skin_button_pc = "tutorial_skin_button_pc";
        public static string tutorial_skin_info_pc = "tutorial_skin_info_pc";


        /// <summary>
        /// editor_txt_light, editor_txt_range and editor_txt_intensity use the editor_txt_ form.
        /// They are declared here rather than with the other editor keys, which has no effect on
        /// their values.
        /// </summary>
        public static string editor_txt_light = "editor_txt_light";
        public static string editor_txt_range = "editor_txt_range";
        public static string editor_txt_intensity = "editor_txt_intensity";

        /// <summary>
        /// The graphics option keys btn_resolution, btn_fullscreen, btn_apply and btn_graphics use
        /// the btn_ form of the other option buttons and are the last fields in the class.
        /// </summary>
        public static string btn_resolution = "btn_resolution";
        public static string btn_fullscreen = "btn_fullscreen";
        public static string btn_apply = "btn_apply";
        public static string btn_graphics = "btn_graphics";



    }
}
