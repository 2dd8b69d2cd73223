/*
 * Runs the level editor's lobby screen. It builds a scrollable list of levels, either from .goo
 * files in the persistent data folder or from pages fetched from the game server. It shows details
 * and enables action buttons for the selected entry, and hands levels to GooEditor for editing or
 * play. Levels, _selectedLevel and the list's children stay index-aligned: child i of the scroll
 * content shows Levels[i], and CreateLevelList rebuilds them after each change. Server calls go
 * through SFCyvaFenServer.SendRequest, whose callbacks update Levels, _status or files and then
 * refresh the selection; screen changes fade out, swap active objects and fade back in.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LocalizationEditor;
using UnityEngine;
using UnityEngine.UI;

public class SFEditorLobby : MonoBehaviour {
    public GameObject LevelInfoTemplate;
    public ScrollRect ScrollRect;

    public SFLevelPropertiesDialog PropertiesDialog;
    public Text LevelNameText;
    public Text LevelDescText;
    public Text AuthorText;

    public SFGooEditor GooEditor;

    public Button DownloadButton;
    public Button UploadButton;
    public Button PropsButton;
    public Button PlayButton;
    public Button EditButton;
    public Button DeleteButton;
    public Button NewLevelButton;
    public Button RateButton;
    public Toggle LocalLevelsButton;
    public Toggle RemoteLevelsButton;
    public Image ThumbnailImage;
    public GameObject DetailsParent;

    public GameObject UserNamePanel;
    public GameObject PagingControls;
    public Text UserNameText;
    public Text PageText;

    public Image ScrollDownArrow;
    public Image ScrollUpArrow;

    public SFEditorSortingDialog SortingDialog;
    public Button SortButton;
    public Button RemoveButton;

    public Text StatusText;

    /// <summary>
    /// Entries currently listed. Index i matches child i of ScrollRect.content, so any change here
    /// must be followed by CreateLevelList.
    /// </summary>
    public List<SFEditorLevelInfo> Levels = new List<SFEditorLevelInfo>();

    /// <summary>
    /// -1 means nothing is selected; SetSelectedLevel hides the details panel in that case.
    /// </summary>
    private int _selectedLevel = -1;
    /// <summary>
    /// Zero-based page last reported by the server; the paging buttons request the page before or
    /// after it.
    /// </summary>
    private int _currentPage = 0;
    /// <summary>
    /// Set from the remote toggle; while true, the Delete button stays hidden for the selected
    /// level.
    /// </summary>
    private bool _remoteList = false;
    /// <summary>
    /// Upload status per level id. First is the status code, where 0, 1 and 2 map to the pending,
    /// accepted and rejected texts, and Second is the reason text.
    /// </summary>
    private Dictionary<string, SFPair<int, string>> _status = new Dictionary<string, SFPair<int, string>>();
    /// <summary>
    /// Cleared while a goolevelsget request is out, so further page or sort requests are dropped
    /// until its callback runs.
    /// </summary>
    private bool _allowRemoteRequest = true;
    
    /// <summary>
    /// Hides the editor and the properties dialog, loads owned local levels and asks the server for
    /// upload status. The status reply does not refresh the view itself, so it shows on the next
    /// SetSelectedLevel.
    /// </summary>
    public void Start() {
        SFCyvaFenServer.GetInstance().GameId = "YOUR_GAME_ID";
        SFCyvaFenServer.GetInstance().GameKey = "YOUR_GAME_KEY";

        GooEditor.gameObject.SetActive(false);
        PropertiesDialog.gameObject.SetActive(false);

        UpdateLocalLevelList();
        RequestLevelStatus();

        // A stored name is shown as it is; a missing or empty one is replaced by a placeholder
        // text.
        string lastUsedUserName = PlayerPrefs.GetString("UserName", string.Empty);
        if(string.IsNullOrEmpty(lastUsedUserName)) {
            lastUsedUserName = "Not set yet...";
        }

        UserNameText.text = lastUsedUserName;

        PagingControls.gameObject.SetActive(false);
        SortButton.gameObject.SetActive(false);
    }

    public void Update() {
        // The up arrow is opaque whenever the normalized position is above 0 and the down arrow
        // whenever it is below 1, so both show mid-list and one hides at each end.
        ScrollUpArrow.color = new Color(1f, 1f, 1f, ScrollRect.verticalNormalizedPosition > 0f ? 1 : 0);
        ScrollDownArrow.color = new Color(1f, 1f, 1f, ScrollRect.verticalNormalizedPosition < 1f ? 1 : 0);

        // A positive value from the BackDeselect action leaves the lobby, and the return skips the
        // rest of this frame's work.
        if(SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.BackDeselect, false, SFNavigationOrientation.Horizontal) > 0f) {
            OnExitButtonClicked();
            return;
        }
    }

    /// <summary>
    /// Rebuilds the list UI from Levels. Child 0 of the content is the template itself, reused as
    /// the first entry, and all other children are destroyed and recreated from it. Selection is
    /// cleared first and then set to the first level, if any.
    /// </summary>
    private void CreateLevelList() {
        SetSelectedLevel(-1);

        // Starts at 1 so the template at child 0 is kept.
        for(int i = 1; i < ScrollRect.content.childCount; ++i) {
            GameObject.Destroy(ScrollRect.content.GetChild(i).gameObject);
        }

        // Hidden so an empty Levels leaves no stray entry; CreateNewLevelInfoElement activates it
        // again when a first level exists.
        LevelInfoTemplate.gameObject.SetActive(false);

        for(int i = 0; i < Levels.Count; ++i) {
            var levelInfo = Levels[i];
            // Only the first level reuses the template; every other one is a fresh copy placed
            // beside it.
            var levelElement = CreateNewLevelInfoElement(i == 0);
            UpdateLevelInfoListElement(levelElement, levelInfo);

            var toggleable = levelElement.GetComponent<SFToggleable>();
            toggleable.OnToggleAction = OnLevelToggled;
            toggleable.Index = i;

            var levelToggle = levelElement.GetComponent<Toggle>();
            // Only the first entry starts toggled on, matching SetSelectedLevel(0) below.
            levelToggle.isOn = (i == 0);

            var downloaded = levelElement.transform.FindChild("Downloaded");
            // The Downloaded marker, rating bar and difficulty bar only appear for remote entries.
            downloaded.gameObject.SetActive(levelInfo.IsRemote && levelInfo.IsDownloaded());

            var ratingImage = levelElement.transform.FindChild("RatingImage").GetComponent<Image>();
            ratingImage.gameObject.SetActive(levelInfo.IsRemote);
            // Values on a 0 to 5 scale become the fill amount, e.g. an average of 3.5 fills 0.7 of
            // the image.
            ratingImage.fillAmount = levelInfo.AverageRating / 5f;

            var difficultyImage = levelElement.transform.FindChild("DifficultyImage").GetComponent<Image>();
            difficultyImage.gameObject.SetActive(levelInfo.IsRemote);
            difficultyImage.fillAmount = levelInfo.Difficulty / 5f;
        }

        if(Levels.Count > 0) {
            SetSelectedLevel(0);
        }

        // A value slightly above 1 places the view at the top of the list.
        ScrollRect.verticalNormalizedPosition = 1.01f;
    }

    /// <summary>
    /// Returns the template itself when useTemplate is true, otherwise a copy under the template's
    /// parent; passing false to SetParent keeps the copy's local layout values.
    /// </summary>
    private GameObject CreateNewLevelInfoElement(bool useTemplate) {
        GameObject levelElement = null;
        if(useTemplate) {
            levelElement = LevelInfoTemplate;
        } else {
            levelElement = GameObject.Instantiate(LevelInfoTemplate);
            levelElement.transform.SetParent(LevelInfoTemplate.transform.parent, false);
        }

        levelElement.gameObject.SetActive(true);
        return levelElement;
    }

    private void UpdateLevelInfoListElement(GameObject element, SFEditorLevelInfo levelInfo) {
        element.transform.FindChild("Name").GetComponent<Text>().text = levelInfo.Name;
    }

    /// <summary>
    /// Only a toggle turning on changes the selection; the off event from the previously selected
    /// toggle is ignored.
    /// </summary>
    private void OnLevelToggled(SFToggleable toggleable, bool val) {
        if(val) {
            SetSelectedLevel(toggleable.Index);
        }
    }

    /// <summary>
    /// Fills the details panel for Levels[levelIndex] and decides which buttons show; -1 clears the
    /// selection and hides the panel. It is also called after uploads, downloads and removals to
    /// refresh buttons and status text.
    /// </summary>
    private void SetSelectedLevel(int levelIndex) {
        DetailsParent.gameObject.SetActive(levelIndex != -1);

        _selectedLevel = levelIndex;

        if(levelIndex != -1) {
            var element = ScrollRect.content.GetChild(_selectedLevel);

            var levelInfo = Levels[_selectedLevel];

            LevelNameText.text = levelInfo.Name;
            LevelDescText.text = levelInfo.Description;
            AuthorText.text = LEManager.GetLocString(LEKeys.editor_txt_by) + " " + levelInfo.AuthorName;

            // present means a local file exists and is current, and only then does Download hide
            // for a remote level.
            bool present = levelInfo.IsDownloaded() && levelInfo.IsUpToDate();

            PropsButton.gameObject.SetActive(false);
            // Edit shows for local levels, remote levels that allow editing, or downloaded levels
            // when the server role is 1.
            EditButton.gameObject.SetActive(!levelInfo.IsRemote || levelInfo.AllowEdit || (SFCyvaFenServer.GetInstance().Role == 1 && levelInfo.IsDownloaded()));
            PlayButton.gameObject.SetActive(!levelInfo.IsRemote || levelInfo.IsDownloaded());
            DeleteButton.gameObject.SetActive(!_remoteList);
            DownloadButton.gameObject.SetActive(levelInfo.IsRemote && !present);
            UploadButton.gameObject.SetActive(!levelInfo.IsRemote);
            RateButton.gameObject.SetActive(levelInfo.IsRemote && !levelInfo.IsOwned && levelInfo.IsDownloaded());
            AuthorText.gameObject.SetActive(!levelInfo.IsOwned);
            RemoveButton.gameObject.SetActive(false);

            SFPair<int, string> stat = null;
            // Status appears only for ids known from goolevelstatus or set after an upload, and
            // only the pending state (0) offers Remove.
            if(_status.TryGetValue(levelInfo.Id, out stat)) {
                StatusText.gameObject.SetActive(true);
                if(stat.First == 0) {
                    StatusText.text = LEManager.GetLocString(LEKeys.editor_txt_status) + ":" + LEManager.GetLocString(LEKeys.editor_txt_statuspendingapproval);
                    RemoveButton.gameObject.SetActive(true);
                } else if(stat.First == 1) {
                    StatusText.text = LEManager.GetLocString(LEKeys.editor_txt_status) + ":" + LEManager.GetLocString(LEKeys.editor_txt_statusaccepted);
                } else if(stat.First == 2) {
                    StatusText.text = LEManager.GetLocString(LEKeys.editor_txt_status) + ":" + LEManager.GetLocString(LEKeys.editor_txt_statusrejected) + " " + LEManager.GetLocString(LEKeys.editor_txt_statusreason) + ":" + stat.Second;
                }
            } else {
                StatusText.gameObject.SetActive(false);
            }

            // Stays black until a thumbnail is loaded.
            ThumbnailImage.color = Color.black;
            // Thumbnail bytes already held are shown directly. A remote level without them fetches
            // goolevelthumbnail, and the callback stores the bytes on the info, shows them and
            // rewrites the header of a local file, if one exists.
            if(levelInfo.ThumbnailData.Length > 0) {                
                UpdateThumbnail(levelInfo);
            } else if(levelInfo.IsRemote) {
                JSONObject obj = new JSONObject();
                obj.AddField("Id", levelInfo.Id);
                SFCyvaFenServer.GetInstance().SendRequest("goolevelthumbnail", obj, delegate(bool ok, JSONObject resultObject, byte[] raw) {
                    string thumbnailString = string.Empty;
                    // Without a result object nothing changes and the image stays black.
                    if(resultObject == null) { return; }

                    resultObject.GetField(ref thumbnailString, "ThumbnailData");
                                                              
                    levelInfo.ThumbnailData = Convert.FromBase64String(thumbnailString);
                    UpdateThumbnail(levelInfo);
                    // Writes the fetched thumbnail into the local file's header; UpdateLevelHeader
                    // returns without changes when the file cannot be opened.
                    UpdateLevelHeader(levelInfo);
                });
            }
        }
    }

    /// <summary>
    /// Selects the level with the given id and turns its list toggle on. With duplicate ids the
    /// last match wins, and an unknown id does nothing.
    /// </summary>
    public void SetSelectedLevelById(string id) {
        int selIndex = -1;
        for(int i = 0; i < Levels.Count; ++i) {
            if(Levels[i].Id.Equals(id)) {
                selIndex = i;
            }
        }

        if(selIndex == -1) { return; }

        SetSelectedLevel(selIndex);

        var selectedItem = ScrollRect.content.GetChild(selIndex);
        var selToggle = selectedItem.GetComponent<Toggle>();
        selToggle.isOn = true;
    }

    /// <summary>
    /// Decodes the stored image bytes into a new texture. LoadImage resizes the texture to the
    /// decoded image, so the stored width and height only set its starting size; the sprite's pivot
    /// is its bottom-left corner.
    /// </summary>
    private void UpdateThumbnail(SFEditorLevelInfo levelInfo) {
        ThumbnailImage.color = Color.white;
        ThumbnailImage.gameObject.SetActive(true);

        var texture = new Texture2D(levelInfo.ThumbnailWidth, levelInfo.ThumbnailHeight, TextureFormat.ARGB32, false);
        texture.LoadImage(levelInfo.ThumbnailData);

        ThumbnailImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
    }

    /// <summary>
    /// Starts an empty level with a fresh GUID id and Unitialized set, then swaps to the editor
    /// under a fade.
    /// </summary>
    public void OnNewButtonClicked() {
        GooEditor.OnNew();

        SFEditorLevelInfo info = new SFEditorLevelInfo();
        info.Id = System.Guid.NewGuid().ToString();
        info.Unitialized = true;

        GooEditor.EditorLevelInfo = info;

        SFScreenFader.GetInstance().FadeOut(0.3f, delegate() {
            GooEditor.gameObject.SetActive(true);
            gameObject.SetActive(false);

            SFScreenFader.GetInstance().FadeIn(0.4f, null);
        }, false);
    }

    /// <summary>
    /// The swap happens while the screen is dark. OnLoad is deferred by a 0.01 second timer after
    /// the editor is activated, and the fade-in only starts once it has run.
    /// </summary>
    public void OnEditButtonClicked() {
        if(_selectedLevel == -1) { return; }

        SFScreenFader.GetInstance().FadeOut(0.4f, delegate() {
            GooEditor.gameObject.SetActive(true);
            gameObject.SetActive(false);

            GooEditor.EditorLevelInfo = Levels[_selectedLevel];

            SFTimerManager.GetInstance().AddTimer(0.01f, delegate() {
                GooEditor.OnLoad();

                SFScreenFader.GetInstance().FadeIn(0.5f, null);
            }, true, string.Empty);
        }, true);
    }

    /// <summary>
    /// Rewrites only the header of the level file and keeps the level data after it. The old header
    /// is read first to learn where the data starts, then the new header is written from position 0
    /// and the data is appended, and the file ends there.
    /// </summary>
    private void UpdateLevelHeader(SFEditorLevelInfo levelInfo) {
        // A file that cannot be opened makes the method return without changes.
        FileStream fs = null; 
        try {
            fs = File.Open(levelInfo.GetFullFileName(), FileMode.Open);
        } catch(Exception) {
            return;
        }
        BinaryReader br = new BinaryReader(fs);

        SFEditorLevelInfo tempInfo = new SFEditorLevelInfo();
        int fileVersion = tempInfo.Deserialize(br);
        // Everything after the header is level data, e.g. a 5000 byte file with a 1200 byte header
        // leaves 3800 bytes to carry over.
        int dataLength = (int) (fs.Length - fs.Position);
        byte[] data = br.ReadBytes(dataLength);

        fs.Seek(0, SeekOrigin.Begin);

        BinaryWriter bw = new BinaryWriter(fs);
        // fileVersion is passed on so Serialize can match the layout of the old header.
        levelInfo.Serialize(bw, fileVersion);
        bw.Write(data);
        // Truncates at the end of the written data. When the new header is shorter than the old
        // one, old bytes would otherwise remain after the level data.
        fs.SetLength(fs.Position);

        fs.Close();
    }

    /// <summary>
    /// Asks for confirmation, then deletes the file, drops the entry and rebuilds the list, which
    /// selects the first level again.
    /// </summary>
    public void OnDeleteButtonClicked() {
        if(_selectedLevel == -1) { return; }

        SFEditorMessageBox msgBox = FindObjectOfType<SFEditorMessageBox>();
        msgBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_confirm_deletelevel) + " " + Levels[_selectedLevel].Name + "?", delegate(bool yes) {
            if(!yes) { return; }

            var path = Levels[_selectedLevel].GetFullFileName();

            File.Delete(path);

            Levels.RemoveAt(_selectedLevel);
            CreateLevelList();
        }, true);
    }

    /// <summary>
    /// The editor is activated while the screen is dark and loads the level on a short timer; the
    /// lobby is hidden only after loading, just before play starts.
    /// </summary>
    public void OnPlayButtonClicked() {
        GooEditor.EditorLevelInfo = Levels[_selectedLevel];

        SFScreenFader.GetInstance().FadeOut(0.4f, delegate() {
            GooEditor.gameObject.SetActive(true);

            SFTimerManager.GetInstance().AddTimer(0.01f, delegate() {
                GooEditor.OnLoad();
                gameObject.SetActive(false);

                GooEditor.PlayGame(true, false);
            }, true, string.Empty);
        }, true);
    }

    /// <summary>
    /// Replaces _status with the server's results, while a failed request keeps the previous
    /// entries. Each result contributes its Id, Status code and Reason.
    /// </summary>
    private void RequestLevelStatus() {
        SFCyvaFenServer.GetInstance().SendRequest("goolevelstatus", new JSONObject(), delegate(bool res, JSONObject obj, byte[] raw) {
            if(!res) { return; }

            _status.Clear();
            JSONObject results = obj.GetField("results");
            for(int i = 0; i < results.Count; ++i) {
                string id = string.Empty;
                results[i].GetField(ref id, "Id");
                int stat = 0;
                results[i].GetField(ref stat, "Status");
                string reason = string.Empty;
                results[i].GetField(ref reason, "Reason");

                // A repeated id overwrites the earlier entry.
                _status[id] = new SFPair<int, string>(stat, reason);
            }
        });
    }

    /// <summary>
    /// After confirmation, uploads at once when a user name is stored. Otherwise the name dialog
    /// opens first, and the upload only runs if the dialog reports success.
    /// </summary>
    public void OnUploadButtonClicked() {
        SFEditorMessageBox msgBox = FindObjectOfType<SFEditorMessageBox>();
        msgBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_confirm_uploadlevel), delegate(bool res) {
            if(!res) { return; }

            string lastUsedUserName = PlayerPrefs.GetString("UserName", string.Empty);
            if(string.IsNullOrEmpty(lastUsedUserName)) {
                SFEditorUserNameDialog nameDialog = FindObjectOfType<SFEditorUserNameDialog>();
                nameDialog.OnNameChangedAction = delegate(bool result) {
                    if(result) {
                        UserNameText.text = PlayerPrefs.GetString("UserName", string.Empty);
                        UploadSelectedLevel();
                    }
                };
                nameDialog.Show();
                return;
            } else {
                UploadSelectedLevel();
            }
        }, true);
    }

    /// <summary>
    /// Sends the selected level's header, data and thumbnail as three base64 fields. The header is
    /// read from the file again and re-serialized with empty thumbnail bytes, so the thumbnail
    /// travels only in its own field.
    /// </summary>
    private void UploadSelectedLevel() {
        if(_selectedLevel == -1) { return; }

        var levelInfo = Levels[_selectedLevel];

        JSONObject obj = new JSONObject();
        obj.AddField("Id", levelInfo.Id);
        obj.AddField("LevelName", levelInfo.Name);
        obj.AddField("Author", levelInfo.AuthorName);

        FileStream fs = new FileStream(levelInfo.GetFullFileName(), FileMode.Open);
        SFEditorLevelInfo tempInfo = new SFEditorLevelInfo();
        BinaryReader br = new BinaryReader(fs);
        tempInfo.Deserialize(br);

        var thumbnailTemp = tempInfo.ThumbnailData;
        tempInfo.ThumbnailData = new byte[0];

        MemoryStream headerStream = new MemoryStream();
        BinaryWriter tempBw = new BinaryWriter(headerStream);
        tempInfo.Serialize(tempBw, -1);

        // After Deserialize the stream sits at the end of the header, so the rest of the file is
        // the level data.
        int filePos = (int) fs.Position;
        int length = (int) fs.Length - filePos;

        fs.Seek(filePos, SeekOrigin.Begin);
        byte[] data = new byte[length];
        fs.Read(data, 0, length);

        fs.Close();

        obj.AddField("LevelHeader", Convert.ToBase64String(headerStream.ToArray()));
        obj.AddField("LevelData", Convert.ToBase64String(data));
        obj.AddField("ThumbnailData", Convert.ToBase64String(thumbnailTemp));

        SFCyvaFenServer.GetInstance().SendRequest("goolevelupload", obj, delegate(bool ok, JSONObject resultObj, byte[] raw) {
            SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
            if(!ok) {
                messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_failedtoconnect));
                return;
            }

            bool success = false;
            resultObj.GetField(ref success, "success");

            if(!success) {
                string reason = string.Empty;
                resultObj.GetField(ref reason, "reason");
                messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_failedtoupload) + reason);
                return;
            } else {
                string message = string.Empty;
                resultObj.GetField(ref message, "message");
                messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_leveluploadsuccess) + message);
                // Marks the level pending (0) locally, so the status text and Remove button show
                // without waiting for goolevelstatus.
                _status[levelInfo.Id] = new SFPair<int, string>(0, string.Empty);
                SetSelectedLevel(_selectedLevel);
            }
        });
    }

    /// <summary>
    /// Local list: shows the New button, hides the remote-only controls and lists owned files.
    /// </summary>
    public void OnLocalButtonChanged(bool val) {
        if(!val) { return; }

        NewLevelButton.gameObject.SetActive(true);
        UserNamePanel.SetActive(false);
        PagingControls.SetActive(false);
        SortButton.gameObject.SetActive(false);
        UpdateLocalLevelList();
    }

    /// <summary>
    /// Downloaded list: files not owned by the user, handled as remote entries, with no New button.
    /// </summary>
    public void OnDownloadedButtonChanged(bool val) {
        if(!val) { return; }

        NewLevelButton.gameObject.SetActive(false);
        UserNamePanel.SetActive(false);
        PagingControls.SetActive(false);
        SortButton.gameObject.SetActive(false);
        UpdateLocalLevelList(true);
    }

    /// <summary>
    /// Scans the persistent data folder for .goo files other than play.goo, both names compared in
    /// lower case, and reads each header. It keeps owned files, or only non-owned ones when
    /// downloadedOnly is true; files that fail to open or parse are skipped.
    /// </summary>
    public void UpdateLocalLevelList(bool downloadedOnly = false) {
        Levels.Clear();

        DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath);
        FileInfo[] fis = di.GetFiles();

        foreach(var file in fis) {
            if(file.Name.ToLower() == "play.goo") { continue; }
            if(file.Extension.ToLower() != ".goo") { continue; }

            SFEditorLevelInfo info = null;
            try {
                FileStream fs = file.Open(FileMode.Open);

                BinaryReader br = new BinaryReader(fs);
                info = new SFEditorLevelInfo();
                info.Deserialize(br);

                fs.Close();
            } catch(Exception) {
                continue;
            }

            bool owned = info.IsOwned;

            if(downloadedOnly) {
                if(owned) { continue; }
                // Marked remote so the list shows rating bars and the details hide Upload.
                info.IsRemote = true;
            } else {
                if(!owned) { continue; }
            }

            Levels.Add(info);
        }

        CreateLevelList();
    }

    /// <summary>
    /// _remoteList is stored for both states, but only switching on shows paging, sorting and user
    /// name controls and fetches the first page.
    /// </summary>
    public void OnRemoteButtonChanged(bool val) {
        _remoteList = val;

        if(!val) { return; }

        NewLevelButton.gameObject.SetActive(false);
        UserNamePanel.SetActive(true);
        PagingControls.SetActive(true);
        SortButton.gameObject.SetActive(true);

        UpdateRemoteLevelList();
    }

    /// <summary>
    /// Requests one page with the sorting dialog's current sorting and filters. The reply is
    /// ignored if the remote toggle was switched off meanwhile. Otherwise Levels is replaced by
    /// headers decoded from base64, marked remote, and given the owner flag, ratings and author
    /// from the reply.
    /// </summary>
    private void UpdateRemoteLevelList(int pageIndex = 0) {
        if(!_allowRemoteRequest) { return; }

        JSONObject obj = new JSONObject();
        obj.AddField("pageIndex", pageIndex);
        obj.AddField("sorting", SortingDialog.Sorting);
        obj.AddField("levelNameFilter", SortingDialog.LevelNameFilter);
        obj.AddField("authorFilter", SortingDialog.AuthorFilter);
        _allowRemoteRequest = false;

        SFCyvaFenServer.GetInstance().SendRequest("goolevelsget", obj, delegate(bool ok, JSONObject resultObject, byte[] raw) {
            _allowRemoteRequest = true;
            if(!RemoteLevelsButton.isOn) { return; }

            SetSelectedLevel(-1);

            Levels.Clear();

            if(ok) {
                JSONObject levels = resultObject.GetField("gooLevels");

                int totalPages = 0;
                resultObject.GetField(ref totalPages, "totalPages");

                // The server's pageIndex becomes _currentPage, so paging continues from the page
                // actually returned.
                resultObject.GetField(ref _currentPage, "pageIndex");

                // Shown one-based, e.g. pageIndex 0 of 4 pages reads 1/4.
                PageText.text = ((_currentPage + 1)) + "/" + (totalPages);

                for(int i = 0; i < levels.Count; ++i) {
                    JSONObject level = levels[i];

                    bool owned = false;
                    level.GetField(ref owned, "Owned");

                    double avgRating = 0;
                    level.GetField(ref avgRating, "AverageRating");

                    double avgDifficulty = 0;
                    level.GetField(ref avgDifficulty, "AverageDifficulty");

                    string author = string.Empty;
                    level.GetField(ref author, "Author");

                    string headerString = null;
                    level.GetField(ref headerString, "LevelHeader");
                    byte[] serializedHeader = Convert.FromBase64String(headerString);

                    SFEditorLevelInfo info = new SFEditorLevelInfo();
                    info.Deserialize(new BinaryReader(new MemoryStream(serializedHeader)));
                    info.IsRemote = true;
                    info.IsOwned = owned;
                    // Ratings arrive as doubles and are narrowed to float.
                    info.AverageRating = (float) avgRating;
                    info.Difficulty = (float) avgDifficulty;
                    info.AuthorName = author;

                    Levels.Add(info);
                }
            } else {
                // On failure the list is left empty and rebuilt after the message.
                SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
                messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_failedtoconnect));
            }

            CreateLevelList();
        });
    }

    /// <summary>
    /// Fetches the level data and writes a new file: first the header from the listed info, then
    /// the downloaded bytes. The info object is captured so the refresh only runs if it is still
    /// the selected entry when the reply arrives.
    /// </summary>
    public void OnDownloadButtonClicked() {
        if(_selectedLevel == -1) { return; }

        var levelInfo = Levels[_selectedLevel];
        JSONObject obj = new JSONObject();
        obj.AddField("Id", Levels[_selectedLevel].Id);
        SFCyvaFenServer.GetInstance().SendRequest("gooLeveldownload", obj, delegate(bool ok, JSONObject resultObject, byte[] raw) {
            bool success = false;
            if(ok) {
                resultObject.GetField(ref success, "success");
            }
            // A failed request and a false success flag both show the connection failure message.
            if(!success) {
                FindObjectOfType<SFEditorMessageBox>().ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_failedtoconnect));
                return;
            }

            string levelString = string.Empty;
            resultObject.GetField(ref levelString, "LevelData");
            byte[] serializedLevel = Convert.FromBase64String(levelString);

            FileStream fs = File.Create(levelInfo.GetFullFileName());
            BinaryWriter bw = new BinaryWriter(fs);

            levelInfo.Serialize(bw, -1);
            bw.Write(serializedLevel);

            fs.Close();

            //Update current level if open
            if(_selectedLevel != -1 && Levels[_selectedLevel] == levelInfo) {
                SetSelectedLevel(_selectedLevel);
            }

            SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
            messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_leveldownloaded));
        });
    }

    public void OnRateButtonClicked() {
        SFRateDialog dialog = FindObjectOfType<SFRateDialog>();
        dialog.Show(Levels[_selectedLevel]);
    }

    public void RefreshSelectedLevel() {
        SetSelectedLevel(_selectedLevel);
    }

    /// <summary>
    /// Clears the editor flag and restores normal time scale before loading the main scene.
    /// </summary>
    public void OnExitButtonClicked() {
        SFGooGlobals.GooEditor = false;
        Time.timeScale = 1f;
        Application.LoadLevel("main");
    }

    public void OnChangeNameButtonClicked() {
        SFEditorUserNameDialog nameDialog = FindObjectOfType<SFEditorUserNameDialog>();
        nameDialog.OnNameChangedAction = delegate(bool ok) {
            if(ok) {
                UserNameText.text = PlayerPrefs.GetString("UserName", string.Empty);
            }
        };
        nameDialog.Show();
    }

    /// <summary>
    /// The reply's pageIndex replaces _currentPage, so the next step counts from the page the
    /// server returned.
    /// </summary>
    public void OnNextPageButtonClicked() {
        UpdateRemoteLevelList(_currentPage + 1);
    }

    public void OnPrevPageButtonClicked() {
        UpdateRemoteLevelList(_currentPage - 1);
    }

    /// <summary>
    /// Only a confirmed sorting dialog reloads the list, starting again at page 0.
    /// </summary>
    public void OnSortButtonClicked() {
        SortingDialog.OnFinishedAction = delegate(bool res) {
            if(!res) { return; }
            UpdateRemoteLevelList();
        };

        SortingDialog.Show();
    }

    /// <summary>
    /// After confirmation asks the server to withdraw the upload. On success the local status entry
    /// is removed, so the refresh hides the status text and the Remove button.
    /// </summary>
    public void OnRemoveButtonClicked() {
        SFEditorMessageBox msgBox = FindObjectOfType<SFEditorMessageBox>();
        msgBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_confirm_removeupload), delegate(bool res) {
            if(!res) { return; }

            JSONObject obj = new JSONObject();
            // The id is read before the request, so the callback removes the status of the level
            // that was asked about.
            string levelId = Levels[_selectedLevel].Id;
            obj.AddField("Id", levelId);
            SFCyvaFenServer.GetInstance().SendRequest("goolevelremove", obj, delegate(bool ok, JSONObject data, byte[] raw) {
                if(!ok) {
                    msgBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_failedtoconnect));
                } else {
                    msgBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_leveluploadremoved));
                    _status.Remove(levelId);
                    SetSelectedLevel(_selectedLevel);
                }
            });
        }, true);
    }
}
