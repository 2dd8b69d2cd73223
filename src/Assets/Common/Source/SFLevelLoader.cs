using System;
using System.Collections;
using UnityEngine;

namespace Assets.Common.Source
{
    /// <summary>
    /// Utility class that allows async level loading.
    /// 
    /// Adapted from the sample here:
    /// 
    /// http://unity3d.com/learn/tutorials/projects/klaus-roll-a-ball/level-loading?playlist=17141
    /// </summary>
    class SFLevelLoader : SFSingleton<SFLevelLoader>
    {
        private AsyncOperation _asyncLoad;

        private SFLevelLoader() { }

        /// <summary>
        /// Loads the level async.
        /// </summary>
        /// <param name="level">Level name or index. If the value can&#39;t be parsed as a number, its treated as a name.</param>
        /// <param name="allowSceneActivation">If set to AsyncOperation.allowSceneActivation this controls whether the scene should be immediately activated. If set to false, scene activate can be started manually with AsyncOperation.allowSceneActivation set to true.</param>
        /// <param name="progressAction">Action to execute to report progress</param>
        public IEnumerator LoadLevelAsync(string level, bool allowSceneActivation, Action loadLevelCallBackActionHandler, Action<float> progressAction = null, bool additive = false)
        {
            // A level string that parses as a whole number, e.g. "3", loads by build index;
            // anything else loads by scene name.
            var loadAsString = false;
            var levelIndex = -1;
            try
            {
                levelIndex = Convert.ToInt32(level);
            }
            catch (Exception )
            {
                loadAsString = true;
            }

            // A previous load still held only delays this one by a single frame; it does not wait
            // for that load to finish.
            if (_asyncLoad != null)
            {
                yield return null;
            }
            if (loadAsString)
            {
                SFDebug.Log("loading level async as string level=" + level);
                if (additive) _asyncLoad = Application.LoadLevelAdditiveAsync(level); else _asyncLoad = Application.LoadLevelAsync(level);
            }
            else
            {
                SFDebug.Log("loading level async as int level=" + levelIndex);
                if (additive) _asyncLoad = Application.LoadLevelAdditiveAsync(levelIndex); else _asyncLoad = Application.LoadLevelAsync(levelIndex);
            }
            _asyncLoad.allowSceneActivation = allowSceneActivation;
            // Progress stops at 0.9 while scene activation is held back, so looping to 1.0 would
            // never end in that case.
            while (_asyncLoad.progress < 0.9f)
            {
                if (progressAction != null)
                {
                    progressAction(_asyncLoad.progress);
                }
                yield return new WaitForEndOfFrame();
            }
            // The callback runs once loading reaches 0.9, which may be before the scene is active.
            if (loadLevelCallBackActionHandler != null)
            {
                loadLevelCallBackActionHandler();
            }
        }

        /// <summary>
        /// Lets a held-back load activate and forgets it, so the next load starts with no pending
        /// operation.
        /// </summary>
        public void ResetState()
        {
            if (_asyncLoad != null)
            {
                _asyncLoad.allowSceneActivation = true;
                _asyncLoad = null;
            }
        }
    }
}
