/*
 * Switches which sections of a stage are loaded and active as the current section changes, with
 * LoadStageOperation doing the scene loading. Register must come first; Entry loads the base and
 * skybox scenes, makes the base scene active and applies the starting section through
 * ChangeSection. ChangeSection leaves sections of the old set that the new one lacks, loads and
 * activates the new section with its near sections, loads its async list inactive, then stores the
 * parameter as current. Objects are switched on and off across several frames by
 * _SetActiveGameObject, and _isRunning keeps ChangeSection calls from overlapping.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VFX;
using Object = UnityEngine.Object;

namespace LoadStage
{
    public class LoadStageSystem : ILoadStageParameter
    {
        /// <summary>
        /// Chooses what _LeaveSection does: Disabled deactivates the section's objects, Unload
        /// unloads its scenes, and NotUnload leaves it as it is.
        /// </summary>
        public enum UnloadType
        {
            Disabled,
            Unload,
            NotUnload,
        }

        /// <summary> 初期化時に全セクション読みこむか </summary>
        public static bool isLoadAllInitialize = true;
        
        /// <summary>
        /// _LoadSection and _LeaveSection ignore this number; it is also the placeholder put in
        /// _activeSectionNo for unsplit stages.
        /// </summary>
        private static readonly int INVALID_SECTION_ORDER   = -1;
        private static readonly int MAX_FRAME_COUNT         = 144;
        private static readonly int MIN_FRAME_COUNT         = 60;
        /// <summary>
        /// Number of objects toggled between yields in _SetActiveGameObject; static, so it applies
        /// to every instance.
        /// </summary>
        public static int ActiveGameObjectNumOneFrame       = 60;

        /// <summary>
        /// -1 until a ChangeSection call sets it to the new section number.
        /// </summary>
        private int                 _cursorSectionNo        = -1;
        /// <summary>
        /// Rebuilt on each ChangeSection as the section followed by its near sections;
        /// GetActiveSectionNo hands out this same list, so callers see later changes.
        /// </summary>
        private List<int>           _activeSectionNo        = new List<int>(16);
        
        private LoadStageOperation  _loadStageOperation;

        /// <summary>
        /// The last fully applied section parameter; null before the first change and after Exit,
        /// which makes _isLoadedSection report nothing loaded.
        /// </summary>
        private App.AcrossStageSectionParameter    _currentSectionData;
        /// <summary>
        /// Starts as Disabled, the enum's first value, so leaving a section hides its objects while
        /// its scenes stay loaded.
        /// </summary>
        private UnloadType                                  _unloadType;

        /// <summary>
        /// Object lists per section number, built the first time a section is toggled; created in
        /// Entry.
        /// </summary>
        private Dictionary<int, List<GameObject>>           _objDic;
        
        private LoadStageParameter                          _param { get; set; }
        
        /// <summary> 切り替え中かどうか </summary>
        private bool                                        _isRunning { get; set; }
        
        
        /// <summary> Base Scene取得 </summary>
        public Scene BaseScene => _loadStageOperation.BaseSceneInstance.Scene;
        
        /// <summary> Skybox Scene取得 </summary>
        public Scene SkyboxScene => _loadStageOperation.SkyboxSceneInstance.Scene;

        /// <summary> セクション分割なしのステージかどうか取得 </summary>
        public bool IsNotSplitSection => _loadStageOperation.IsNotSplitSection;
        
        /// <summary> 全セクション番号取得 </summary>
        public int[] AllSectionsNo => _loadStageOperation.StageSectionsNo;

        /// <summary> 現在セクション番号取得 </summary>
        public int CurrentSectionOrder => (_currentSectionData != null) ? _currentSectionData.sectNo : 0;

        /// <summary> 現在シーン取得 </summary>
        public Scene[] CurrentSectionScene => _loadStageOperation.GetLoadStageSection(CurrentSectionOrder);
        
        public void Register(LoadStageParameter param)
        {
            // The stage id in param selects the scenes, and param.sectionNo is kept for Entry's
            // first section.
            _param              = param;
            _loadStageOperation = new LoadStageOperation();
            _loadStageOperation.Register(_param);
        }

        public async UniTask Entry(CancellationToken token = new CancellationToken())
        {
            _isRunning          = false;
            _currentSectionData = null;
            _objDic             = new Dictionary<int, List<GameObject>>();

            await _loadStageOperation.Entry(token);

            // Set after LoadStageOperation.Entry, which switches the active scene to the skybox
            // and back while capturing its settings.
            SceneManager.SetActiveScene(BaseScene);

            App.AcrossStageSectionParameter param = new App.AcrossStageSectionParameter();
            param.sectNo            = _param.sectionNo;

            // Putting every section number in the async list loads all sections now; those outside
            // the start section and its near sections end up inactive.
            if (isLoadAllInitialize)
                    param.asyncLoadSectsNo = _loadStageOperation.StageSectionsNo;
        
            await ChangeSection(param, true, token);
        }

        public async UniTask Exit(CancellationToken token = new CancellationToken())
        {
            // Cleared first so that a later ChangeSection treats no section as loaded.
            _currentSectionData = null;
            await _loadStageOperation.Exit(token);
        }

        public void ExitSync()
        {
            _currentSectionData = null;
            _loadStageOperation.ExitSync();
        }

        public int              GetCursorSectionNo()    => _cursorSectionNo;
        public List<int>        GetActiveSectionNo()    => _activeSectionNo;

        /// <summary>
        /// Base and skybox scenes come first when requested; negative numbers such as the unsplit
        /// placeholder are skipped.
        /// </summary>
        public List<Scene>      GetActiveScene(bool addBaseScene = false, bool addSkyboxScene = false)
        {
            List<Scene> scenes = new List<Scene>(16);

            if (addBaseScene)
                scenes.Add(BaseScene);

            if (addSkyboxScene)
                scenes.Add(SkyboxScene);

            if (IsNotSplitSection)
                    return scenes;

            foreach (int no in _activeSectionNo)
            {
                if (no < 0)
                        continue;
                
                scenes.AddRange(_loadStageOperation.GetLoadStageSection(no));
            }

            return scenes;
        }

        public async UniTask    ChangeSection(App.AcrossStageSectionParameter sectionData, bool nowReloading = false, CancellationToken token = new CancellationToken())
        {
            // A later call waits each Update until the running one clears _isRunning.
            await UniTask.WaitWhile(() => _isRunning, PlayerLoopTiming.Update);

            // A request that IsEqual reports equal to the current section does nothing.
            if (_currentSectionData != null && sectionData.IsEqual(_currentSectionData))
                    return;

            _isRunning = true;
            try
            {
            
            _activeSectionNo.Clear();

            if (IsNotSplitSection)
            {
                _activeSectionNo.Add(-1);
                _cursorSectionNo = -1;
            }

            // Example: current section 3 with near sections 2 and 4, new section 4 with near 3 and
            // 5; sections 3 and 4 stay because the new set contains them, while 2 and any old
            // async sections outside 4, 3 and 5 are left.
            if (_currentSectionData != null)
            {
                if (!_isLoadedSection(sectionData, _currentSectionData.sectNo))
                        await _LeaveSection(_currentSectionData.sectNo, nowReloading, token);
                
                for (int i = 0; i < _currentSectionData.nearSectsNo.Length; i++)
                {
                    if (_isLoadedSection(sectionData, _currentSectionData.nearSectsNo[i])) 
                            continue;
                    
                    await _LeaveSection(_currentSectionData.nearSectsNo[i], nowReloading, token);
                }

                for (int i = 0; i < _currentSectionData.asyncLoadSectsNo.Length; i++)
                {
                    if (_isLoadedSection(sectionData, _currentSectionData.asyncLoadSectsNo[i])) 
                            continue;
                    
                    await _LeaveSection(_currentSectionData.asyncLoadSectsNo[i], nowReloading, token);
                }
            }

            // Continuing the example, 4 was loaded as a near section, so it is not loaded again; 3
            // is skipped below, only 5 is loaded, and _activeSectionNo becomes 4, 3, 5.
            if (!_isLoadedSection(sectionData.sectNo))
                    await _LoadSection(sectionData.sectNo, true, nowReloading, token);
            
            _activeSectionNo.Add(sectionData.sectNo);
            _cursorSectionNo = sectionData.sectNo;
            
            for (int i = 0; i < sectionData.nearSectsNo.Length; i++)
            {
                // A section listing itself as near is not loaded twice but is added to
                // _activeSectionNo again.
                if (!_isLoadedSection(sectionData.nearSectsNo[i]) && sectionData.sectNo != sectionData.nearSectsNo[i])
                        await _LoadSection(sectionData.nearSectsNo[i], true, nowReloading, token);
                                
                _activeSectionNo.Add(sectionData.nearSectsNo[i]);
            }
            
            for (int i = 0; i < sectionData.asyncLoadSectsNo.Length; i++)
            {
                // Async sections load inactive unless part of the old or new section set; an async
                // section from the previous call does not count as loaded, so it passes through
                // LoadStageSection again, which returns its cached scenes.
                if (!_isLoadedSection(sectionData.asyncLoadSectsNo[i]) && !_isLoadedSection(sectionData, sectionData.asyncLoadSectsNo[i]))
                        await _LoadSection(sectionData.asyncLoadSectsNo[i], false, nowReloading, token);
            }

            // Stored only after all loads finish; if one throws, the old value stays and the
            // finally block still releases waiting calls.
            _currentSectionData = sectionData;
            
            }
            finally
            {
                _isRunning = false;
            }
        }

        
        /// <summary>
        /// Updates only the active number list, without loading or hiding anything and without
        /// touching _cursorSectionNo or _currentSectionData.
        /// </summary>
        public void             ChangeSectionOnlySectionNo(App.AcrossStageSectionParameter sectionData)
        {
            _activeSectionNo.Clear();

            if (IsNotSplitSection)
                _activeSectionNo.Add(-1);
            
            _activeSectionNo.Add(sectionData.sectNo);

            for (int i = 0; i < sectionData.nearSectsNo.Length; i++)
                _activeSectionNo.Add(sectionData.nearSectsNo[i]);
        }

        /// <summary>
        /// isAct decides whether the loaded section's objects end up active or inactive; a section
        /// with no stage data yields null and nothing is toggled.
        /// </summary>
        private async UniTask<Scene[]>  _LoadSection(int sectionOrder, bool isAct = true, bool nowReloading = false, CancellationToken token = new CancellationToken())
        {
            if (sectionOrder == INVALID_SECTION_ORDER)
                    return null;
            
            Scene[] scenes = await _loadStageOperation.LoadStageSection(sectionOrder, token);
                
            await _SetActiveGameObject(scenes, sectionOrder, isAct, nowReloading);
            return scenes;
        }

        private async UniTask           _LeaveSection(int sectionOrder, bool nowReloading = false, CancellationToken token = new CancellationToken())
        {
            if (sectionOrder == INVALID_SECTION_ORDER)
                    return;
            
            // NotUnload has no case, so such sections stay loaded and visible.
            switch (_unloadType)
            {
                case UnloadType.Disabled:
                    Scene[] scenes = _loadStageOperation.GetLoadStageSection(sectionOrder);
                    await _SetActiveGameObject(scenes, sectionOrder, false, nowReloading);
                    break;
                case UnloadType.Unload:
                    await _loadStageOperation.UnloadStageSection(sectionOrder, token);
                    break;
            }
        }

        /// <summary>
        /// Brings every cached object of the section to isAct, spreading the work over frames.
        /// </summary>
        private async UniTask   _SetActiveGameObject(Scene[] scenes, int sectionOrder, bool isAct, bool nowReloading = false, CancellationToken token = new CancellationToken())
        {
            if(scenes == null)
                return;

            // The list is built once per section from all its scenes' root objects and reused
            // later, so objects added to those scenes afterwards are not toggled.
            if (!_objDic.ContainsKey(sectionOrder))
            {
                List<GameObject> listGameObject = null;
                for (int i = 0; i < scenes.Length; i++)
                for (int j = 0; j < scenes[i].GetRootGameObjects().Length; j++)
                {
                    if (listGameObject == null)
                            listGameObject = scenes[i].GetRootGameObjects()[j].GetAllObjectList();
                    else
                            listGameObject.AddRange(scenes[i].GetRootGameObjects()[j].GetAllObjectList());
                }
                
                _objDic.Add(sectionOrder, listGameObject ?? new List<GameObject>());
            }

            int waitObjectActiveCount = GetActiveGameObjectCount();
            int count = 0;
            
            List<GameObject> efflist = new List<GameObject>(1024);

            for (int i = 0; i < _objDic[sectionOrder].Count; i++)
            {
                GameObject objx = _objDic[sectionOrder][i];
                // Objects already in the wanted state are skipped and do not count toward the
                // per-frame budget.
                if(objx.activeSelf == isAct) continue;

                // On a normal activation, objects with a ParticleSystem or VisualEffect are held
                // back and turned on after the rest.
                if (isAct && nowReloading == false)
                {
                    if (objx.GetComponent<ParticleSystem>() != null) { efflist.Add(objx); continue; }
                    if (objx.GetComponent<VisualEffect>() != null) { efflist.Add(objx); continue; }
                }

                objx.SetActive(isAct);
                count++;
                
                // With a budget of 60 the yield happens when count reaches 61, so 61 objects
                // change before each wait.
                if (count > waitObjectActiveCount)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                    count = 0;
                }
            }

            // Held-back effect objects are activated one per frame.
            for (int i = 0; i < efflist.Count; i++)
            {
                efflist[i].SetActive(isAct);
                await UniTask.Yield(PlayerLoopTiming.Update);
            }
        }

        /// <summary>
        /// Returns ActiveGameObjectNumOneFrame as the per-frame budget.
        /// </summary>
        private int GetActiveGameObjectCount()
        {
            int tFrameCount = Application.targetFrameRate;
            if (tFrameCount > MAX_FRAME_COUNT)
                    tFrameCount = MAX_FRAME_COUNT;
            else if (tFrameCount <= 0)
                    tFrameCount = MIN_FRAME_COUNT;

            tFrameCount = ActiveGameObjectNumOneFrame;

            return tFrameCount;
        }
        
        private bool    _isLoadedSection(int sectionOrder)
                    =>  _isLoadedSection(_currentSectionData, sectionOrder);
        
        /// <summary>
        /// Only sectNo and nearSectsNo count as loaded; asyncLoadSectsNo entries never do, and a
        /// null param means nothing is loaded.
        /// </summary>
        private bool    _isLoadedSection(App.AcrossStageSectionParameter param, int sectionOrder)
        {
            if(param == null)
                return false;
            
            if (param.sectNo == sectionOrder)
                return true;

            for (int i = 0; i < param.nearSectsNo.Length; i++)
            {
                if (param.nearSectsNo[i] == sectionOrder)
                    return true;
            }

            return false;
        }
        
        
    }

}
