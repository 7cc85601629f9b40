/*
 * Loads and unloads a stage's Unity scenes additively through Addressables, keeping every loaded
 * SceneInstance in one dictionary keyed by address, so a repeat load returns the cached scene.
 * Register must run first: it builds LoadStageData from the stage id and creates that dictionary.
 * Entry loads the base scene and, for stages split into sections, the skybox scene, whose lighting
 * and fog values it copies into EnvironmentRenderSettings for SetRenderSettings to apply later.
 * Section calls map a section number to its list of scene addresses in stageSectionDataDic and
 * load, unload or look up each one. Exit awaits the unloading of every entry, while ExitSync only
 * starts those unloads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace LoadStage
{
    /// <summary>
    /// Scenes are tracked by address alone, so a scene loaded through LoadStage outside any section
    /// shares the same dictionary and is also unloaded by Exit.
    /// </summary>
    [System.Serializable]
    public class LoadStageOperation : ILoadStageParameter
    {
        private LoadStageData   _loadStageData;
        
        /// <summary>
        /// Entries are added once a load has finished; UnloadStage removes one after its unload
        /// completes, and ExitSync removes it right after starting the unload.
        /// </summary>
        private Dictionary<string, SceneInstance>   _sceneInstanceDic;

        /// <summary>
        /// Returns a default SceneInstance until the base scene has loaded, and again after it has
        /// been unloaded.
        /// </summary>
        public SceneInstance BaseSceneInstance =>
                _sceneInstanceDic.ContainsKey(_loadStageData.BaseSceneAddress) ? 
                        _sceneInstanceDic[_loadStageData.BaseSceneAddress] : default;

        public SceneInstance SkyboxSceneInstance =>
                _sceneInstanceDic.ContainsKey(_loadStageData.SkyboxSceneAddress) ?
                        _sceneInstanceDic[_loadStageData.SkyboxSceneAddress] : default;

        public EnvironmentRenderSettings EnvironmentRenderSettings { get; private set; }

        /// <summary>
        /// Builds a new array on each access, in the dictionary's enumeration order.
        /// </summary>
        public int[] StageSectionsNo => _loadStageData.stageSectionDataDic.Keys.ToArray();

        /// <summary>
        /// A null or empty skybox address marks a stage without sections; several error logs below
        /// stay silent in that case.
        /// </summary>
        public bool IsNotSplitSection => string.IsNullOrEmpty(_loadStageData.SkyboxSceneAddress);


        public void Register(LoadStageParameter param)
        {
            // Replaces earlier data and drops the old dictionary without unloading its scenes, so
            // scenes still loaded from a previous Register are no longer tracked.
            _loadStageData      = new LoadStageData(param.stageId);
            _sceneInstanceDic   = new Dictionary<string, SceneInstance>();
        }
        
        public async UniTask Entry(CancellationToken token = new CancellationToken())
        {
            await LoadStage(_loadStageData.BaseSceneAddress);
            // For an unsplit stage only the base scene is loaded and EnvironmentRenderSettings is
            // not updated.
            if (IsNotSplitSection)
                    return;

            await LoadStage(_loadStageData.SkyboxSceneAddress);
            
            // Captured after the skybox load because _GetSkyboxSceneRenderSettings finds that
            // scene through the dictionary in order to make it active.
            EnvironmentRenderSettings = _GetSkyboxSceneRenderSettings();
        }

        public async UniTask Exit(CancellationToken token = new CancellationToken())
        {
            await _AllUnloadStage(token);
            
            // Cleared only after every unload has completed; properties that read _loadStageData
            // cannot be used again until Register runs.
            _loadStageData              = null;
            EnvironmentRenderSettings   = null;
        }

        public void ExitSync()
        {
            // Keys are copied first because entries are removed while iterating; the unload
            // operations are not awaited, so scenes may still be unloading when this returns.
            List<string> keys = _sceneInstanceDic.Keys.ToList();
            foreach (string key in keys)
            {
                if (_sceneInstanceDic.ContainsKey(key))
                {
                    Addressables.UnloadSceneAsync(_sceneInstanceDic[key]);
                    _sceneInstanceDic.Remove(key);
                }
            }

            _loadStageData              = null;
            EnvironmentRenderSettings   = null;
        }

        /// <summary> ワールド空間にシーンを読み込む </summary>
        public async UniTask<Scene> LoadStage(string address, CancellationToken token = new CancellationToken())
        {
            // An empty address loads nothing and yields a default Scene; this is how an empty
            // address in a section list passes through LoadStageSection.
            if (string.IsNullOrEmpty(address))
                return default;

            // An already loaded address returns its cached scene, so loading a section twice does
            // not load its scenes twice.
            if (_sceneInstanceDic.ContainsKey(address))
                    return _sceneInstanceDic[address].Scene;

            // Loads beside the scenes already open, activates the scene on completion and requests
            // priority 100.
            AsyncOperationHandle<SceneInstance> operation 
                    = Addressables.LoadSceneAsync(address, UnityEngine.SceneManagement.LoadSceneMode.Additive, true, 100);

            // Polled once per Update until the handle completes; the result is read only after
            // IsDone.
            while (!operation.IsDone)
                await UniTask.Yield(PlayerLoopTiming.Update);
            
            _sceneInstanceDic.Add(address, operation.Task.Result);
            return operation.Task.Result.Scene;
        }

        public async UniTask<Scene[]> LoadStageSection(int stageSectionOrder, CancellationToken token = new CancellationToken())
        {
            // An unknown section number returns null without logging, unlike the unload and lookup
            // methods below.
            if (!_loadStageData.stageSectionDataDic.ContainsKey(stageSectionOrder))
                return null;

            // One slot per address, filled in list order with each load awaited before the next; a
            // section listing three addresses yields a three-element array even if some were
            // already loaded.
            Scene[] scenes = new Scene[_loadStageData.stageSectionDataDic[stageSectionOrder].Count];

            for (int i = 0; i < _loadStageData.stageSectionDataDic[stageSectionOrder].Count; i++)
                scenes[i] = await LoadStage(_loadStageData.stageSectionDataDic[stageSectionOrder][i].SectionSceneAddress);

            return scenes;
        }
        
        public async UniTask UnloadStage(string address, CancellationToken token = new CancellationToken())
        {
            if (!_sceneInstanceDic.ContainsKey(address))
            {
                // A missing address is logged as an error only for split stages and otherwise
                // ignored.
                if (!IsNotSplitSection)
                        Debug.LogError("Not contains key[sceneInstanceDic] ：" + address);
                
                return;
            }

            // The entry stays in the dictionary until the unload completes, so lookups meanwhile
            // still find it.
            AsyncOperationHandle<SceneInstance> operation = Addressables.UnloadSceneAsync(_sceneInstanceDic[address]);
            while (!operation.IsDone)
                await UniTask.Yield(PlayerLoopTiming.Update);
            
            _sceneInstanceDic.Remove(address);
        }

        public async UniTask UnloadStageSection(int stageSectionOrder, CancellationToken token = new CancellationToken())
        {
            if (!_loadStageData.stageSectionDataDic.ContainsKey(stageSectionOrder))
            {
                if (!IsNotSplitSection)
                        Debug.LogError($"Not contains key[stageSectionDataDic] ：{stageSectionOrder}");
                
                return;
            }

            // Unloads the section's addresses one at a time, each going through the
            // missing-address check in UnloadStage.
            for (int i = 0; i < _loadStageData.stageSectionDataDic[stageSectionOrder].Count; i++)
                await UnloadStage(_loadStageData.stageSectionDataDic[stageSectionOrder][i].SectionSceneAddress);
        }

        /// <summary>
        /// Looks up without loading: each slot holds the loaded Scene for that address, or a
        /// default Scene if it is not loaded.
        /// </summary>
        public Scene[] GetLoadStageSection(int stageSectionOrder)
        {
            if (!_loadStageData.stageSectionDataDic.ContainsKey(stageSectionOrder))
            {
                if (!IsNotSplitSection)
                        Debug.LogError($"Not contains key[stageSectionDataDic] ：{stageSectionOrder}");
                
                return null;
            }

            Scene[] scenes = new Scene[_loadStageData.stageSectionDataDic[stageSectionOrder].Count];

            for (int i = 0; i < _loadStageData.stageSectionDataDic[stageSectionOrder].Count; i++)
                scenes[i] = _GetLoadStage(_loadStageData.stageSectionDataDic[stageSectionOrder][i].SectionSceneAddress);

            return scenes;
        }

        private Scene _GetLoadStage(string address)
        {
            if (!_sceneInstanceDic.ContainsKey(address))
                return default;

            return _sceneInstanceDic[address].Scene;
        }

        private async UniTask       _AllUnloadStage(CancellationToken token = new CancellationToken())
        {
            // Keys are copied because UnloadStage removes entries; unloads are awaited one at a
            // time.
            List<string> keys = _sceneInstanceDic.Keys.ToList();
            foreach (string key in keys)
                await UnloadStage(key, token);
        }
        
        /// <summary>
        /// RenderSettings reads from the active scene, so the skybox scene is made active for the
        /// reads and the previously active scene is restored afterwards; 25 values are copied.
        /// </summary>
        private EnvironmentRenderSettings _GetSkyboxSceneRenderSettings()
        {
            Scene scene = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(SkyboxSceneInstance.Scene);
            
            EnvironmentRenderSettings environmentRenderSettings = new EnvironmentRenderSettings();
            environmentRenderSettings.ambientSkyboxAmount       = RenderSettings.ambientSkyboxAmount;
            environmentRenderSettings.haloStrength              = RenderSettings.haloStrength;
            environmentRenderSettings.defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
            environmentRenderSettings.defaultReflectionMode     = RenderSettings.defaultReflectionMode;
            environmentRenderSettings.reflectionBounces         = RenderSettings.reflectionBounces;
            environmentRenderSettings.reflectionIntensity       = RenderSettings.reflectionIntensity;
            environmentRenderSettings.customReflection          = RenderSettings.customReflection;
            environmentRenderSettings.ambientProbe              = RenderSettings.ambientProbe;
            environmentRenderSettings.sun                       = RenderSettings.sun;
            environmentRenderSettings.skybox                    = RenderSettings.skybox;
            environmentRenderSettings.subtractiveShadowColor    = RenderSettings.subtractiveShadowColor;
            environmentRenderSettings.flareStrength             = RenderSettings.flareStrength;
            environmentRenderSettings.ambientLight              = RenderSettings.ambientLight;
            environmentRenderSettings.ambientGroundColor        = RenderSettings.ambientGroundColor;
            environmentRenderSettings.ambientEquatorColor       = RenderSettings.ambientEquatorColor;
            environmentRenderSettings.ambientSkyColor           = RenderSettings.ambientSkyColor;
            environmentRenderSettings.ambientMode               = RenderSettings.ambientMode;
            environmentRenderSettings.fogDensity                = RenderSettings.fogDensity;
            environmentRenderSettings.fogColor                  = RenderSettings.fogColor;
            environmentRenderSettings.fogMode                   = RenderSettings.fogMode;
            environmentRenderSettings.fogEndDistance            = RenderSettings.fogEndDistance;
            environmentRenderSettings.fogStartDistance          = RenderSettings.fogStartDistance;
            environmentRenderSettings.fog                       = RenderSettings.fog;
            environmentRenderSettings.ambientIntensity          = RenderSettings.ambientIntensity;
            environmentRenderSettings.flareFadeSpeed            = RenderSettings.flareFadeSpeed;
            
            SceneManager.SetActiveScene(scene);

            return environmentRenderSettings;
        }

        /// <summary>
        /// Writes the same 25 values into the RenderSettings of whichever scene is active now;
        /// EnvironmentRenderSettings is set only by Entry on a split stage and cleared by Exit, so
        /// outside that window it is null.
        /// </summary>
        public void SetRenderSettings()
        {
            RenderSettings.ambientSkyboxAmount          = EnvironmentRenderSettings.ambientSkyboxAmount;
            RenderSettings.haloStrength                 = EnvironmentRenderSettings.haloStrength;
            RenderSettings.defaultReflectionResolution  = EnvironmentRenderSettings.defaultReflectionResolution;
            RenderSettings.defaultReflectionMode        = EnvironmentRenderSettings.defaultReflectionMode;
            RenderSettings.reflectionBounces            = EnvironmentRenderSettings.reflectionBounces;
            RenderSettings.reflectionIntensity          = EnvironmentRenderSettings.reflectionIntensity;
            RenderSettings.customReflection             = EnvironmentRenderSettings.customReflection;
            RenderSettings.ambientProbe                 = EnvironmentRenderSettings.ambientProbe;
            RenderSettings.sun                          = EnvironmentRenderSettings.sun;
            RenderSettings.skybox                       = EnvironmentRenderSettings.skybox;
            RenderSettings.subtractiveShadowColor       = EnvironmentRenderSettings.subtractiveShadowColor;
            RenderSettings.flareStrength                = EnvironmentRenderSettings.flareStrength;
            RenderSettings.ambientLight                 = EnvironmentRenderSettings.ambientLight;
            RenderSettings.ambientGroundColor           = EnvironmentRenderSettings.ambientGroundColor;
            RenderSettings.ambientEquatorColor          = EnvironmentRenderSettings.ambientEquatorColor;
            RenderSettings.ambientSkyColor              = EnvironmentRenderSettings.ambientSkyColor;
            RenderSettings.ambientMode                  = EnvironmentRenderSettings.ambientMode;
            RenderSettings.fogDensity                   = EnvironmentRenderSettings.fogDensity;
            RenderSettings.fogColor                     = EnvironmentRenderSettings.fogColor;
            RenderSettings.fogMode                      = EnvironmentRenderSettings.fogMode;
            RenderSettings.fogEndDistance               = EnvironmentRenderSettings.fogEndDistance;
            RenderSettings.fogStartDistance             = EnvironmentRenderSettings.fogStartDistance;
            RenderSettings.fog                          = EnvironmentRenderSettings.fog;
            RenderSettings.ambientIntensity             = EnvironmentRenderSettings.ambientIntensity;
            RenderSettings.flareFadeSpeed               = EnvironmentRenderSettings.flareFadeSpeed;
        }
    }
}
