/*
 * Converts the player's progress into byte arrays and back, and moves those arrays to local files
 * or to the platform's cloud save slots. There are two binary layouts. Save2/Load2 read per-level
 * progress from PlayerPrefs keys, while Save/Load read it from the Soomla level, gate, score and
 * mission storage. Both then share the tutorial flags, path string, abilities, skins and
 * achievements sections. Each layout starts with an open-gate count that is patched in after the
 * level loop and later compared by ConflictResolution, and the cloud load methods snapshot the
 * current state so a failed parse can be rolled back.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System;
using System.Linq;
using Soomla;
using Soomla.Levelup;

public class SFGooSaveGame
{
    /// <summary>
    /// Running count shared by Save, Save2 and SaveGate. Each save resets it to zero, writes it
    /// first as a placeholder, and then overwrites the first four bytes with the final total.
    /// </summary>
    private int _version;
    private int _numGatesOpen;

    public static GameObject CloudSyncDialogPrefab;
    /// <summary>
    /// The single sync dialog instance kept across scene loads. It is null whenever no dialog is
    /// shown, and ShowLoadScreen relies on that to decide whether to create or destroy one.
    /// </summary>
    private static GameObject _cloudSyncDialog;

    //version 2 variables
    private int _numLevels = 24;
    /// <summary>
    /// Number of item slots per level for the checkpoint, blob pod and secret room keys in the
    /// achievements section.
    /// </summary>
    private int _maxNumItems = 15;

    public SFGooSaveGame()
    {
    }

    /// <summary>
    /// Slot names used for both cloud save and cloud load: PerformCloudSave2/PerformCloudLoad2 read
    /// and write the Save2 layout in one slot, PerformCloudSave/PerformCloudLoad the Save layout in
    /// the other.
    /// </summary>
    private static string _saveGameName = "goostate2.dat";
    private static string _soomlaSaveGameName = "goostate.dat";

    /// <summary>
    /// One SHA1 instance shared by the cloud save and load paths, so both hash the same byte layout
    /// the same way. The Base64 form of the hash is what lastsavehash stores.
    /// </summary>
    private static SHA1CryptoServiceProvider _sha = new SHA1CryptoServiceProvider ();

    /// <summary>
    /// Writes the Save2 layout to the named file under Application.persistentDataPath.
    /// </summary>
    public void Save(string fileName)
    {
        FileStream file = File.OpenWrite(Application.persistentDataPath + "\\" + fileName);
        byte[] bytes = Save2();
        file.Write(bytes, 0, bytes.Length);
        file.Close();
    }

    /// <summary>
    /// A missing file is not an error: the method returns and leaves the current state untouched.
    /// Otherwise the whole file is read and parsed with Load2, so it must hold the Save2 layout.
    /// </summary>
    public void Load(string fileName)
    {
        string fullFileName = Application.persistentDataPath + "\\" + fileName ;
        if (!File.Exists(fullFileName)) return;
        FileStream file = File.OpenRead(fullFileName);
        byte[] bytes = new byte[file.Length];
        file.Read(bytes, 0, bytes.Length);
        file.Close();
        Load2(bytes);
    }

	/// <summary>
	/// Builds the PlayerPrefs-based layout. It writes the gate count, version, secondPlay flag and
	/// level count, then for each level an id followed by seven ints unless the id is -1, then the
	/// shared trailing sections.
	/// </summary>
	public byte[] Save2()
	{
		// Reset so that a second call on the same instance does not add to the previous count.
		_numGatesOpen=0;
		MemoryStream ms = new MemoryStream ();
		BinaryWriter writer = new BinaryWriter (ms);

		// Four-byte placeholder, replaced once the level loop has counted the open gates.
		writer.Write (_numGatesOpen);
		writer.Write (_version);

		bool secondPlay=false;
		string skp = KeyValueStorage.GetValue("secondPlay");
		// A missing or unparsable value leaves secondPlay false. BinaryWriter stores the bool as
		// one byte.
		bool.TryParse(skp,out secondPlay);
		writer.Write (secondPlay);

		// This also updates the field read by SaveAchievements, so the achievement block covers
		// this many levels instead of the default 24.
		_numLevels = PlayerPrefs.GetInt ("PIMNumLevels", 0);
		writer.Write (_numLevels);

		for (int i = 0; i < _numLevels; i++) {
			int levelId = PlayerPrefs.GetInt (SFGooGlobals.GetPrefId ("PIMLevelUniqueId", i), -1);
			writer.Write (levelId);
			// Levels without a stored id are written as -1 alone. Load2 reads no further fields
			// for them, which keeps both sides aligned.
			if (levelId == -1)
				continue;
			
			int unlocked = PlayerPrefs.GetInt (SFGooGlobals.GetPrefId ("PISLevelUnlocked", levelId), 0);
			writer.Write (unlocked);

			writer.Write (PlayerPrefs.GetInt (SFGooGlobals.GetPrefId ("PISNumTimesLevelCompleted", levelId), 0));

			int normal = PlayerPrefs.GetInt (SFGooGlobals.GetPrefId ("PISNormalCompleted", levelId), 0);
			writer.Write (normal);

			writer.Write (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId ("PIMHasSurvival", levelId),0));

			int survival = PlayerPrefs.GetInt (SFGooGlobals.GetPrefId ("PISSurvivalCompleted", levelId), 0);
			writer.Write (survival);

			writer.Write (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId ("PIMHasTimeTrial", levelId),0));

			int bestTime = PlayerPrefs.GetInt (SFGooGlobals.GetPrefId ("PISTimeTrialCompleted", levelId), 0);
			writer.Write (bestTime);

			// Each level can add up to four: unlocked exactly 1, plus any non-zero normal,
			// survival or time-trial result. Example: unlocked 1, normal 1, survival 0, bestTime
			// 95 adds 3.
			if (unlocked == 1)
				_numGatesOpen ++;

			if (normal != 0)
				_numGatesOpen ++;

			if (survival != 0)
				_numGatesOpen ++;
			
			if (bestTime != 0)
				_numGatesOpen ++;

		}
		// Overwrites the placeholder at offset 0. Seeking back to the end is needed so the
		// following fields append instead of overwriting the version and the level data.
		writer.Seek (0, SeekOrigin.Begin);
		writer.Write (_numGatesOpen);
		writer.Seek (0, SeekOrigin.End);

        //tutorial
        int tutFinished = PlayerPrefs.GetInt("tutorialfinished", 0);
        writer.Write(tutFinished);
        int stutFinished = PlayerPrefs.GetInt("SkinTutorial", 0);
        writer.Write(stutFinished);

		// BinaryWriter cannot write a null string, so a missing path becomes empty. The string is
		// stored with a length prefix.
		string path = KeyValueStorage.GetValue ("path");
		if (path == null)
			path = string.Empty;
		writer.Write (path);

        // The order of these three sections must match LoadAbilities, LoadSkins and
        // LoadAchievements, because the format has no section markers.
        SaveAbilities(writer);
        SaveSkins(writer);
        SaveAchievements(writer);

		return ms.ToArray ();
	}

	/// <summary>
	/// Builds the Soomla-based layout. It writes the same header, then for each level i from 1 the
	/// values of Level i, Gate i and the Collectible, Survival and TimeTrial score and mission i,
	/// then the shared trailing sections.
	/// </summary>
	public byte[] Save()
	{
		_numGatesOpen=0;
		MemoryStream ms = new MemoryStream ();
		BinaryWriter writer = new BinaryWriter (ms);

		writer.Write (_numGatesOpen);
		writer.Write (_version);

		bool secondPlay=false;
		string skp = KeyValueStorage.GetValue("secondPlay");
		bool.TryParse(skp,out secondPlay);
		writer.Write (secondPlay);

        // On a new instance this is the default 24, so the loop names objects Level1 to Level24
        // and likewise for gates, scores and missions.
        writer.Write(_numLevels);
		for (int i = 1; i <= _numLevels; i++) {
			// Each helper writes nothing when its object is null, so the byte layout depends on
			// which objects exist. Load must see the same set of objects or every later read
			// shifts.
			SaveLevel (writer, SoomlaLevelUp.GetLevel ("Level" + i));
			SaveGate (writer, SoomlaLevelUp.GetGate ("Gate" + i));
			SaveScore (writer, SoomlaLevelUp.GetScore ("CollectibleScore" + i));
			// Missions also write their gate flag, so open gates are counted through SaveGate for
			// the level gate and for each of the three mission gates, up to four per level.
			SaveMission (writer, SoomlaLevelUp.GetMission ("CollectibleMission" + i));
			SaveScore (writer, SoomlaLevelUp.GetScore ("SurvivalScore" + i));
			SaveMission (writer, SoomlaLevelUp.GetMission ("SurvivalMission" + i));
			SaveScore (writer, SoomlaLevelUp.GetScore ("TimeTrialScore" + i));
			SaveMission (writer, SoomlaLevelUp.GetMission ("TimeTrialMission" + i));
		}
		// Patches the open-gate count into the placeholder, then returns to the end as in Save2.
		writer.Seek (0, SeekOrigin.Begin);
		writer.Write (_numGatesOpen);
		writer.Seek (0, SeekOrigin.End);

		//tutorial
		int tutFinished = PlayerPrefs.GetInt ("tutorialfinished", 0);
		writer.Write (tutFinished);

        int stutFinished = PlayerPrefs.GetInt("SkinTutorial", 0);
        writer.Write(stutFinished);

		string path = KeyValueStorage.GetValue ("path");
		if (path == null)
			path = string.Empty;
		writer.Write (path);

		SaveAbilities (writer);
		SaveSkins (writer);
		SaveAchievements (writer);

		return ms.ToArray ();
	}

	/// <summary>
	/// Reads the Save layout in the same order it is written. It throws if the data ends early, and
	/// the cloud load path catches that to roll back.
	/// </summary>
	public void Load(byte[] bytes)
	{
		MemoryStream ms = new MemoryStream (bytes);
		BinaryReader reader = new BinaryReader (ms);
		// The gate count matters only to ConflictResolution; here it is just logged.
		int numGatesOpen = reader.ReadInt32 ();
		SFDebug.Log ("Load file: num gates open=" + numGatesOpen);
		int version = reader.ReadInt32 ();
        bool secondPlay = reader.ReadBoolean();
        // Stored back as the text form of the bool, for example True, which bool.TryParse in the
        // save methods accepts.
        KeyValueStorage.SetValue("secondPlay", string.Empty+secondPlay);
		int numLevels = reader.ReadInt32 ();
		// Uses the level count from the data rather than the field, so data written with a
		// different count is read with that count.
		for (int i = 1; i <= numLevels; i++) {
			LoadLevel (reader, SoomlaLevelUp.GetLevel ("Level" + i));
			LoadGate (reader, SoomlaLevelUp.GetGate ("Gate" + i));
			LoadScore (reader, SoomlaLevelUp.GetScore ("CollectibleScore" + i));
			LoadMission (reader, SoomlaLevelUp.GetMission ("CollectibleMission" + i));
			LoadScore (reader, SoomlaLevelUp.GetScore ("SurvivalScore" + i));
			LoadMission (reader, SoomlaLevelUp.GetMission ("SurvivalMission" + i));
			LoadScore (reader, SoomlaLevelUp.GetScore ("TimeTrialScore" + i));
			LoadMission (reader, SoomlaLevelUp.GetMission ("TimeTrialMission" + i));
		}

        //tutorial
        int tutFinished = reader.ReadInt32 ();
		PlayerPrefs.SetInt ("tutorialfinished",tutFinished);
        int stutFinished = reader.ReadInt32();
		PlayerPrefs.SetInt ("SkinTutorial",stutFinished);

		string path = reader.ReadString ();
		if(!string.IsNullOrEmpty(path))
			KeyValueStorage.SetValue ("path", path);

		KeyValueStorage.SetValue ("path", "0:0");

		// The shared sections follow the path string in the same order they were written.
		LoadAbilities (reader);
		LoadSkins (reader);
		LoadAchievements (reader);
	}

    /// <summary>
    /// Reads the Save2 layout and writes each value straight into the PlayerPrefs keys that Save2
    /// reads from.
    /// </summary>
    public void Load2 (byte[] bytes) 
    {
	    MemoryStream ms = new MemoryStream(bytes);
	    BinaryReader reader = new BinaryReader(ms);
	    int numGatesOpen = reader.ReadInt32();
	    SFDebug.Log("Load file: num gates open="+numGatesOpen);
	    int version = reader.ReadInt32();
	    bool secondPlay = reader.ReadBoolean();
	    KeyValueStorage.SetValue("secondPlay", string.Empty+secondPlay);
	    // Stored in the field as well, though LoadAchievements reads its own count from the data.
	    _numLevels = reader.ReadInt32();
	    for(int i = 0; i < _numLevels  ; i++) {
		    int levelId = reader.ReadInt32();
		    // An id of -1 carries no further fields, mirroring Save2.
		    if (levelId == -1) continue;
		    // Each call consumes the next int32 in order, so these seven calls must stay in the
		    // same order as the writes in Save2.
		    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISLevelUnlocked", levelId), reader.ReadInt32());
		    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId ("PISNumTimesLevelCompleted", levelId), reader.ReadInt32());
		    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISNormalCompleted", levelId), reader.ReadInt32());
		    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMHasSurvival", levelId), reader.ReadInt32());
		    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISSurvivalCompleted", levelId), reader.ReadInt32());
		    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMHasTimeTrial", levelId), reader.ReadInt32());
		    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISTimeTrialCompleted", levelId), reader.ReadInt32());
	    }
        //tutorial
        int tutFinished = reader.ReadInt32();
        PlayerPrefs.SetInt("tutorialfinished", tutFinished);
        int stutFinished = reader.ReadInt32();
        PlayerPrefs.SetInt("SkinTutorial", stutFinished);

        string path = reader.ReadString();
        if (!string.IsNullOrEmpty(path))
            KeyValueStorage.SetValue("path", path);

        KeyValueStorage.SetValue("path", "0:0");

        LoadAbilities(reader);
        LoadSkins(reader);
        LoadAchievements(reader);
    }
    /// <summary>
    /// Writes three counters and then two durations. The order must match LoadLevel, which reads
    /// three Int32 values and then two Int64 values.
    /// </summary>
    private void SaveLevel(BinaryWriter writer, Level level)
    {
        if (level == null)
            return;
        writer.Write(LevelStorage.GetTimesStarted(level));
        writer.Write(LevelStorage.GetTimesPlayed(level));
        writer.Write(LevelStorage.GetTimesCompleted(level));
        writer.Write(LevelStorage.GetFastestDurationMillis(level));
        writer.Write(LevelStorage.GetSlowestDurationMillis(level));
    }

    /// <summary>
    /// Writes the mission's gate flag, if it has a gate, followed by its completion count.
    /// </summary>
    private void SaveMission(BinaryWriter writer, Mission mission)
    {
        if (mission == null)
            return;
        SaveGate(writer, mission.Gate);
		writer.Write (MissionStorage.GetTimesCompleted (mission));
    }

    /// <summary>
    /// Writes one bool byte per gate. Open gates also add to the shared count that the save methods
    /// patch into the header.
    /// </summary>
    private void SaveGate(BinaryWriter writer, Gate gate)
    {
        if (gate == null)
            return;
        bool open = GateStorage.IsOpen(gate);
        writer.Write(open);
        if (open) _numGatesOpen++;
    }

    /// <summary>
    /// Writes the record score and then the latest score; LoadScore reads them back as doubles in
    /// that order.
    /// </summary>
    private void SaveScore(BinaryWriter writer, Score score)
    {
        if (score == null)
            return;
        writer.Write(ScoreStorage.GetRecordScore(score));
		writer.Write (ScoreStorage.GetLatestScore (score));
    }


    /// <summary>
    /// The storage exposes these counters only through increment and decrement, so each is first
    /// decremented to zero and then incremented to the saved value. Example: stored 5 and saved 3
    /// gives five decrements, then three increments.
    /// </summary>
    private void LoadLevel(BinaryReader reader, Level level)
    {
        if (level == null)
            return;
        int timesStarted = reader.ReadInt32();
        while (LevelStorage.GetTimesStarted(level) > 0)
            LevelStorage.DecTimesStarted(level);
        for (int i=0;i<timesStarted;i++)
            LevelStorage.IncTimesStarted(level);
        int timesPlayed = reader.ReadInt32();
        while (LevelStorage.GetTimesPlayed(level) > 0)
            LevelStorage.DecTimesPlayed(level);
        for (int i = 0; i < timesPlayed; i++)
            LevelStorage.IncTimesPlayed(level);
        int timesCompleted = reader.ReadInt32();
        while (LevelStorage.GetTimesCompleted(level) > 0)
            LevelStorage.DecTimesCompleted(level);
        for (int i = 0; i < timesCompleted; i++)
            LevelStorage.IncTimesCompleted(level);
        // Durations are read as Int64, so the layout expects eight bytes each from SaveLevel.
        LevelStorage.SetFastestDurationMillis(level, reader.ReadInt64());
        LevelStorage.SetSlowestDurationMillis(level, reader.ReadInt64());
    }

    /// <summary>
    /// Reads the gate flag first, matching SaveMission. It then clears completion and marks the
    /// mission completed once per saved count, so a count of zero leaves it not completed.
    /// </summary>
    private void LoadMission(BinaryReader reader, Mission mission)
    {
        if (mission == null)
            return;
        LoadGate(reader, mission.Gate);
        int timesCompleted = reader.ReadInt32();
		SFDebug.Log ("mission " + mission.Name + ".Times completed log=" + timesCompleted);
        while (MissionStorage.IsCompleted(mission))
            MissionStorage.SetCompleted(mission, false, false);
        for (int i = 0; i < timesCompleted; i++)
            MissionStorage.SetCompleted(mission, true, false);
    }

    /// <summary>
    /// Reads one bool per existing gate. For a null gate nothing is read, since SaveGate wrote
    /// nothing.
    /// </summary>
    private void LoadGate(BinaryReader reader, Gate gate)
    {
        if (gate == null)
            return;
        GateStorage.SetOpen(gate, reader.ReadBoolean(), false);
    }

    private void LoadScore(BinaryReader reader, Score score)
    {
        if (score == null)
            return;
        // Both doubles are read to keep the stream aligned, but only values above -1 are applied.
        // A saved -1 therefore leaves the current score as it is.
        double recordScore = reader.ReadDouble();
        if (recordScore > -1)
            ScoreStorage.SetRecordScore(score, recordScore);
        double latestScore = reader.ReadDouble();
        if (latestScore > -1)
            ScoreStorage.SetLatestScore(score, latestScore);
		SFDebug.Log ("score " + score.Name + " = recordscore=" + recordScore+ " latestscore=" + latestScore);
    }

    /// <summary>
    /// Writes the ability count, then for each ability its type as an int and its storable string.
    /// The order follows the manager's dictionary values.
    /// </summary>
    private void SaveAbilities(BinaryWriter writer)
    {
        SFAbilityManager am = SFAbilityManager.Instance;

        int size = am.GetAbilities().Count;
        writer.Write(size);
        foreach (SFAbility ability in am.GetAbilities().Values)
        {
            int type = (int)ability.GetType();
            writer.Write(type);
            string storable = ability.GetStorable();
            writer.Write(storable);
        }
    }
    private void LoadAbilities(BinaryReader reader)
    {
        SFAbilityManager am = SFAbilityManager.Instance;
        // Initialize runs before matching so the abilities looked up below exist. Each saved entry
        // is matched by its type number.
        am.Initialize();
        int size = reader.ReadInt32();

        for (int i = 0; i < size; i++)
        {
            int abilityTypeInt = reader.ReadInt32();
            SFAbility ability = am.GetAbilities().Values.FirstOrDefault(x => (int)x.GetType() == abilityTypeInt);
            // The string is read before the null check, so an unknown type still consumes its
            // bytes and the next entry starts in the right place.
            string storable = reader.ReadString();
            if (ability == null)
            {
                SFDebug.LogError("ability " + i + " not found!");
                continue;//ignore
            }

            ability.RestoreFromStorable(storable);
            // The restored state is also copied into KeyValueStorage under the ability's name.
            KeyValueStorage.SetValue(ability.GetName(), ability.GetStorable());
        }
    }

    /// <summary>
    /// Writes one string per skin index from the gs_ keys, using false for missing values, then the
    /// gcs value, which defaults to 0.
    /// </summary>
    private void SaveSkins(BinaryWriter writer)
    {
        int numSkins = 0;
		numSkins = SFSkinManager.Instance.GetNumberOfSkins();

        writer.Write(numSkins);

        for (int i = 0; i < numSkins; i++)
        {
            string val = KeyValueStorage.GetValue("gs_" + i);
            if (string.IsNullOrEmpty(val))
                val = "false";
            writer.Write(val);
        }
        string scv = KeyValueStorage.GetValue("gcs");
        if (string.IsNullOrEmpty(scv))
            scv = "0";
        writer.Write(scv);
    }
    private void LoadSkins(BinaryReader reader)
    {
        int num = reader.ReadInt32();
        for (int i = 0; i < num; i++)
        {
            string val = reader.ReadString();
            // An empty string leaves the existing key unchanged, while the index still advances
            // with the loop.
            if (string.IsNullOrEmpty(val))
                continue;
            KeyValueStorage.SetValue("gs_" + i, val);
        }
        string scv = reader.ReadString();
        if (!string.IsNullOrEmpty(scv))
            KeyValueStorage.SetValue("gcs", scv);

        // RestorePersistence runs only when a skin manager instance exists, and only after the
        // keys are written.
        if (SFSkinManager.Instance != null)
            SFSkinManager.Instance.RestorePersistence();
    }

    /// <summary>
    /// Writes the level count, then one int per level for each of the three achievement prefixes,
    /// then the slot count and three ints per level and slot. With 24 levels and 15 slots this is 4
    /// + 288 + 4 + 4320 = 4616 bytes.
    /// </summary>
    private void SaveAchievements(BinaryWriter writer)
    {
        writer.Write(_numLevels);

        string[] achievements = { "AchCollector", "AchSurvivalist", "AchSpeedDemon" };
        foreach (string ach in achievements)
        {
            for (int i = 1; i <= _numLevels; i++)
            {
                int val = PlayerPrefs.GetInt(ach + i, 0);
                writer.Write(val);
            }
        }

        writer.Write(_maxNumItems);

        for (int i = 1; i <= _numLevels; i++)
        {
            for (int j = 1; j <= _maxNumItems; j++)
            {
                string name = "Chkp" + i + "_"+j;
                int val = PlayerPrefs.GetInt(name, 0);
                writer.Write(val);
                name = "BlobPod" + i + "_" + j;
                val = PlayerPrefs.GetInt(name, 0);
                writer.Write(val);
                name = "SecretRoom" + i + "_" + j;
                val = PlayerPrefs.GetInt(name, 0);
                writer.Write(val);
            }
        }
    }
    /// <summary>
    /// Counts come from the data, so a section written with other level or slot counts is still
    /// read completely. Values of -1 are skipped and leave the existing key as it is.
    /// </summary>
    private void LoadAchievements(BinaryReader reader)
    {
        int numLevels = reader.ReadInt32();

        string[] achievements = { "AchCollector", "AchSurvivalist", "AchSpeedDemon" };
        foreach (string ach in achievements)
        {
            for (int i = 1; i <= numLevels; i++)
            {
                int val = reader.ReadInt32();
                if (val == -1) continue;

                PlayerPrefs.SetInt(ach + i, val);
            }
        }

        int maxNumItems = reader.ReadInt32();

        for (int i = 1; i <= numLevels; i++)
        {
            for (int j = 1; j <= maxNumItems; j++)
            {
                string name = "Chkp" + i + "_" + j;
                int val = reader.ReadInt32();
                if (val != -1)
                {
                    PlayerPrefs.SetInt(name, val);
                }
                name = "BlobPod" + i + "_" + j;
                val = reader.ReadInt32();
                if (val != -1)
                {
                    PlayerPrefs.SetInt(name, val);
                }
                name = "SecretRoom" + i + "_" + j;
                val = reader.ReadInt32();
                if (val != -1)
                {
                    PlayerPrefs.SetInt(name, val);
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 to choose data1 and 1 to choose data2. An empty or null data2 is checked first, so
    /// two empty inputs pick data1. Otherwise the first int32 of each input, the open-gate count,
    /// decides, and ties go to data1. Example: 12 against 15 returns 1.
    /// </summary>
    public static int ConflictResolution(byte[] data1, byte[] data2)
    {
        if (data2 == null || data2.Length == 0)
            return 0; //data1 win
        if (data1 == null || data1.Length == 0)
            return 1; //data2 win

        SFDebug.LogError("goo saga conflict resolution called");

        BinaryReader reader1 = new BinaryReader(new MemoryStream(data1));
        BinaryReader reader2 = new BinaryReader(new MemoryStream(data2));

        int numGates1 = reader1.ReadInt32();
        int numGates2 = reader2.ReadInt32();
        SFDebug.Log("got save game conflict. savegame1 numgates=" + numGates1 + " savegame2 numgates = " + numGates2);
        if (numGates1 >= numGates2)
            return 0;
        return 1;
    }

    /// <summary>
    /// Does nothing when CloudEnabled is 0 (it defaults to 1) or the user is not authenticated. In
    /// those cases onSaveCompleted is not invoked.
    /// </summary>
    public static void PerformCloudSave(UnityEngine.Events.UnityAction<bool> onSaveCompleted=null)
    {
        int enabled = PlayerPrefs.GetInt("CloudEnabled", 1);
        if (enabled == 0)
            return;

        // Registered before the authentication check, so the platform manager has the resolver
        // even when this call returns early.
        SFPlatformAchievementsManager.GetInstance().ConflictResolutionCallback = new SFPlatformAchievementsManager.SFConflictResolutionDelegate(ConflictResolution);

        SFGooSaveGame saveGame = new SFGooSaveGame();
        if (!SFPlatformAchievementsManager.GetInstance().IsAuthenticated())
        {
            SFDebug.Log("cloud user not authenticated yet. ignoring cloud save");
            return;
        }

        SFDebug.Log("performing cloud save");
        // Uses the Soomla Save layout, while PerformCloudSave2 uses Save2. The two write different
        // layouts, so each into its own slot.
        byte[] data = saveGame.Save();
        // The hash is taken before the upload but stored only if the save succeeds. This lets
        // PerformCloudLoad tell whether the cloud copy differs from what this device last wrote.
        string hash = Convert.ToBase64String(_sha.ComputeHash(data));
        SFPlatformAchievementsManager.GetInstance().SaveGame(
            _soomlaSaveGameName,
            data,
            (res) =>
            {
                if (res)
                {
                    // Clearing FirstLoad means later loads of changed cloud data skip the gate
                    // comparison and reload directly.
                    PlayerPrefs.SetInt("FirstLoad", 0);
                    PlayerPrefs.SetString("lastsavehash", hash);
                    SFDebug.Log("saved game hashcode=" + hash);
                }
                SFDebug.Log("platform save result=" + res);
                if (onSaveCompleted != null)
                {
                    onSaveCompleted.Invoke(res);
                }
            }
        );

    }

    /// <summary>
    /// Writes the Save2 layout to its slot without the CloudEnabled check or hashing, and shows the
    /// sync dialog until the platform callback runs. If the user is not authenticated, it returns
    /// before showing the dialog and without invoking onSaveCompleted.
    /// </summary>
    public static void PerformCloudSave2(UnityEngine.Events.UnityAction<bool> onSaveCompleted = null)
    {

		SFPlatformAchievementsManager.GetInstance().ConflictResolutionCallback = new SFPlatformAchievementsManager.SFConflictResolutionDelegate(ConflictResolution);

        SFGooSaveGame saveGame = new SFGooSaveGame();
        if (!SFPlatformAchievementsManager.GetInstance().IsAuthenticated())
        {
            SFDebug.Log("cloud user not authenticated yet. ignoring cloud save");
            return;
        }

        SFDebug.Log("performing cloud save");
        ShowLoadScreen(true);
        byte[] data = saveGame.Save2();
        SFPlatformAchievementsManager.GetInstance().SaveGame(
            _saveGameName,
            data,
            (res) =>
            {
                ShowLoadScreen(false);
                SFDebug.Log("platform save result=" + res);
                if (onSaveCompleted != null)
                {
                    onSaveCompleted.Invoke(res);
                }
            }
        );

    }

    /// <summary>
    /// Loads the Save-layout slot and decides whether to apply it. Missing data or an unchanged
    /// hash leads to a cloud save of local state. Changed data is applied unless this is the
    /// device's first load and the local save has more open gates.
    /// </summary>
    public static void PerformCloudLoad()
    {
        int enabled = PlayerPrefs.GetInt("CloudEnabled", 1);
        if (enabled == 0)
            return;

        SFPlatformAchievementsManager.GetInstance().ConflictResolutionCallback = new SFPlatformAchievementsManager.SFConflictResolutionDelegate(ConflictResolution);

        SFGooSaveGame saveGame = new SFGooSaveGame();
        if (!SFPlatformAchievementsManager.GetInstance().IsAuthenticated())
        {
            SFDebug.Log("cloud user not authenticated yet. ignoring cloud load");
            return;
        }

        SFDebug.Log("performing cloud load");
        SFPlatformAchievementsManager.GetInstance().LoadGame(
            _soomlaSaveGameName,
            (res, data) =>
            {
                SFDebug.Log("platform load result = " + res);
                // A failed or empty load is treated as having no cloud copy, so the local state is
                // uploaded instead.
                if (!res || data.Length == 0)
                {
                    SFDebug.Log("no cloud data found. performing cloud save");
                    PerformCloudSave();
                }
                else
                {
                    string lastSaveHash = PlayerPrefs.GetString("lastsavehash", string.Empty);
                    string hash = Convert.ToBase64String(_sha.ComputeHash(data));
                    // Equal hashes mean the cloud holds what this device last saved, so doReload
                    // stays false and the else branch saves again.
                    bool changed = !hash.Equals(lastSaveHash);
                    SFDebug.Log("last save=" + lastSaveHash + " new data=" + hash + " changed=" + changed);
                    bool doReload = false;
                    if (changed)
                    {
                        if (PlayerPrefs.GetInt("FirstLoad", 1) == 1)
                        {
                            SFDebug.Log("this is the first time cloud data is loaded on this device. Performing conflict resolution to see if local data are better than remote data.");
                            // The cloud data is passed first, so it wins when its gate count is at
                            // least the local count; ties favour the cloud.
                            if (ConflictResolution(data, saveGame.Save()) == 0)
                            {
                                doReload = true;
                                SFDebug.Log("cloud data are better. going ahead with load.");
                            }
                            else
                            {
                                doReload = false;
                                SFDebug.Log("local data are better. Doing a cloud save.");
                            }
                        }
                        else
                        {
                            doReload = true;
                        }
                    }
                    // Set before the reload runs, so even a failed reload is not treated as a
                    // first load again.
                    PlayerPrefs.SetInt("FirstLoad", 0);
                    if (doReload)
                    {
                        ShowLoadScreen(true);
                        // The work is deferred by a 0.01 second timer, so it runs after this
                        // callback has returned and the dialog has been shown.
                        SFTimerManager.GetInstance().AddTimer(
                            0.01f,
                            () =>
                            {
                                SFGooSaveGame saveGame2 = new SFGooSaveGame();
                                // Snapshot of the current state in the same layout, used to
                                // restore it if parsing the cloud data throws partway through.
                                byte[] oldDataDebug = saveGame2.Save();
                                try
                                {
                                    saveGame.Load(data);
                                }
                                catch (Exception)
                                {
                                    saveGame2.Load(oldDataDebug);
                                    // The failing cloud hash is recorded as seen and local state
                                    // is uploaded over it. The next load then finds matching
                                    // hashes and does not retry the same data.
                                    PlayerPrefs.SetString("lastsavehash", hash);
                                    PerformCloudSave((test) => { });
                                    ShowLoadScreen(false);
                                    return;
                                }
                                PlayerPrefs.SetString("lastsavehash", hash);
                                // Reloads the main level after the state is replaced. The dialog
                                // survives the load because ShowLoadScreen marks it
                                // DontDestroyOnLoad.
                                SFGooLevelLoader.GetInstance().LoadLevel("main");
                                ShowLoadScreen(false);
                            }
                        );
                    }
                    else
                    {
                        PerformCloudSave();
                    }
                }
            }
            );

    }

    /// <summary>
    /// Loads the Save2 slot and applies it without hash or gate checks. onLoadCompleted receives
    /// true only after a successful Load2 and level reload, and false on a failed or empty load or
    /// a parse error. When the user is not authenticated, the method returns without invoking it.
    /// </summary>
    public static void PerformCloudLoad2(UnityEngine.Events.UnityAction<bool> onLoadCompleted = null)
    {

		SFPlatformAchievementsManager.GetInstance().ConflictResolutionCallback = new SFPlatformAchievementsManager.SFConflictResolutionDelegate(ConflictResolution);

        SFGooSaveGame saveGame = new SFGooSaveGame();
        if (!SFPlatformAchievementsManager.GetInstance().IsAuthenticated())
        {
            SFDebug.Log("cloud user not authenticated yet. ignoring cloud load");
            return;
        }

        SFDebug.Log("performing cloud load");
        ShowLoadScreen(true);
        SFPlatformAchievementsManager.GetInstance().LoadGame(
            _saveGameName,
            (res, data) =>
            {
                SFDebug.Log("platform load result = " + res);
                if (!res || data.Length == 0)
                {
                    ShowLoadScreen(false);
                    if (onLoadCompleted != null)
                    {
                        onLoadCompleted.Invoke(false);
                    }
                    return;
                }
                SFTimerManager.GetInstance().AddTimer(
                    0.01f,
                    () =>
                    {
                        SFGooSaveGame saveGame2 = new SFGooSaveGame();
                        // Same rollback pattern as PerformCloudLoad, using the Save2 layout,
                        // except that no cloud save follows a failed parse.
                        byte[] oldDataDebug = saveGame2.Save2();
                        try
                        {
                            saveGame.Load2(data);
                        }
                        catch (Exception)
                        {
                            saveGame2.Load2(oldDataDebug);
                            ShowLoadScreen(false);
                            if (onLoadCompleted != null)
                            {
                                onLoadCompleted.Invoke(false);
                            }
                            return;
                        }
                        SFGooLevelLoader.GetInstance().LoadLevel("main");
                        ShowLoadScreen(false);
                        if (onLoadCompleted != null)
                        {
                            onLoadCompleted.Invoke(true);
                        }
                    }
                );
            }
        );
    }

    /// <summary>
    /// Show creates at most one dialog from CloudSyncDialogPrefab and keeps it across scene loads;
    /// repeated show calls while it exists do nothing. Hide destroys it and clears the field so the
    /// next show creates a new one, and hiding with no dialog does nothing.
    /// </summary>
    private static void ShowLoadScreen(bool show)
    {
        if (show)
        {
            if (_cloudSyncDialog == null)
            {
                _cloudSyncDialog = MonoBehaviour.Instantiate(CloudSyncDialogPrefab);
                _cloudSyncDialog.SetActive(true);
                MonoBehaviour.DontDestroyOnLoad(_cloudSyncDialog);
            }
        }
        else
        {
            if (_cloudSyncDialog != null)
            {
                MonoBehaviour.Destroy(_cloudSyncDialog);
                _cloudSyncDialog = null;
            }
        }
    }
}
