/*
 * Two launcher cartridges connect a mission scene to the game frame by passing their callbacks to
 * the base class through Entry. MissionHeader registers its mission script with MissionUnitility
 * and gives the stage's centre and special point objects to GameManager. MissionNavMeshSurface
 * finds a NavMeshSurface on its own object and registers itself with MissionUnitility, so the mesh
 * can be built later through Bake. In both classes the init callback waits until the first-time
 * init callback has set a flag, and only then enables the component.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using App.Core;
using UniRx;
using Cysharp.Text;
using System.Threading;
using UnityEngine.AI;

[AddComponentMenu("App/Launcher/Cartridge/MissionHeader")]
class MissionHeader : LauncherCartridgeBase<MissionHeader>
{
    /// <summary>
    /// Set at the end of _firstTimeInitialize. AsyncInitialize polls it before enabling the
    /// component.
    /// </summary>
    private bool m_overFirstTime = false;

    public MissionScriptableObject missionScript;


    [Header("ステージ中央の位置")]
    [SerializeField] GameObject pointCentral;
    [Header("特殊位置0～4")]
    [SerializeField] GameObject pointPosition0;
    [SerializeField] GameObject pointPosition1;
    [SerializeField] GameObject pointPosition2;
    [SerializeField] GameObject pointPosition3;

    /// <summary>
    /// Entry takes nine callback slots. Only first-time init, init, fixed update and update are
    /// filled; the others are passed as null.
    /// </summary>
    public override void Register()
    {
        base.Entry(
            _firstTimeInitialize,
            _initialize,
            null,
            _fixedUpdate,
            null,
            null,
            null,
            _update,
            null
        );
    }

    private void _firstTimeInitialize(Unit a)
    {
        if (missionScript != null)
        {
            MissionUnitility.EntryScript(missionScript);
        }

        // On a mission reload the GameManager point fields are not touched.
        if (!MissionUnitility.IsMissionReload())
        {
            GameManager gameManager = GameManager.Instance;
            gameManager.MissionPointCentral = pointCentral;
            gameManager.MissionPointPosition0 = pointPosition0;
            gameManager.MissionPointPosition1 = pointPosition1;
            gameManager.MissionPointPosition2 = pointPosition2;
            gameManager.MissionPointPosition3 = pointPosition3;
        }

        // 初回の初期化が終わったので、初期化待ちを解く
        m_overFirstTime = true;
    }

    private void _initialize(bool a)
    {
        AsyncInitialize(GameFrame.appCancelToken).Forget();
    }

    private async UniTaskVoid AsyncInitialize(CancellationToken ctoken)
    {
        // Checks the flag once per Update frame. If appCancelToken is cancelled, the wait ends
        // without enabling the component.
        while (!m_overFirstTime)
        {
            await UniTask.DelayFrame(0, PlayerLoopTiming.Update, ctoken);
        }

        this.enabled = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        pointPosition0 = null;
        pointPosition1 = null;
        pointPosition2 = null;
        pointPosition3 = null;
    }


    private void _fixedUpdate(float fixedDeltaTime)
    {
    }

    private void _update(float deltaTime)
    {
    }
}



[AddComponentMenu("App/Launcher/Cartridge/MissionNavMeshSurface")]
public class MissionNavMeshSurface : LauncherCartridgeBase<MissionNavMeshSurface>
{
    private bool m_overFirstTime = false;
    NavMeshSurface navmeshSurface;

    public override void Register()
    {
        base.Entry(
            _firstTimeInitialize,
            _initialize,
            null,
            _fixedUpdate,
            null,
            null,
            null,
            _update,
            null
        );
    }

    private void _firstTimeInitialize(Unit a)
    {
        // Turned off here so it stays off until AsyncInitialize sees the flag and turns it back
        // on.
        this.enabled = false;

        navmeshSurface = GetComponent<NavMeshSurface>();
        // If this object has no NavMeshSurface, nothing is registered and Bake does nothing.
        if (navmeshSurface != null)
        {
            MissionUnitility.EntryNavmesh(this);
        }

        // 初回の初期化が終わったので、初期化待ちを解く
        m_overFirstTime = true;
    }

    private void _initialize(bool a)
    {
        AsyncInitialize(GameFrame.appCancelToken).Forget();
    }

    private async UniTaskVoid AsyncInitialize(CancellationToken ctoken)
    {
        while (!m_overFirstTime)
        {
            await UniTask.DelayFrame(0, PlayerLoopTiming.Update, ctoken);
        }

        this.enabled = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }


    /// <summary>
    /// Registered as per-tick callbacks, but both bodies are empty.
    /// </summary>
    private void _fixedUpdate(float fixedDeltaTime)
    {
    }

    private void _update(float deltaTime)
    {
    }

    /// <summary>
    /// Rebuilds the navmesh from the surface found during first-time init. Before that init runs,
    /// navmeshSurface is null and this returns without building.
    /// </summary>
    public void Bake()
    {
        if (navmeshSurface != null)
        {
            navmeshSurface.BuildNavMesh();
        }
    }
}
