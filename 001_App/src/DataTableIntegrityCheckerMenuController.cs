/*
 * Runs as a menu scene that checks data table integrity and shows the outcome as the background
 * color. After base initialization, persistent UI preload and panel setup, it loads the data table
 * register through Addressables. It then walks every built-in and bundle table, checking that each
 * row's key equals the CRC32 of its key string. The background ends green only if the checks
 * complete without an exception; otherwise it stays red.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using App;

/// <summary>
/// データテスト用コントローラ
/// </summary>
public sealed class DataTableIntegrityCheckerMenuController : MenuSceneController
{
    // ---------------------------------
    // inspector
    // ---------------------------------

    [SerializeField]    private UXFormattedImage m_bgImage = default;

    // ---------------------------------
    //  panel container
    // ---------------------------------
    public override int SubPanelCount => 0; // コンテナ異常位置していない

    // ---------------------------------
    // define utils
    // ---------------------------------

    protected override void DoAdvanceChapter()
    {
    }

    // ---------------------------------
    // private
    // ---------------------------------
    
    private static readonly Color s_cSuccessColor = Color.green;
    private static readonly Color s_cFailureColor = Color.red;
    
    private void DisplayResultColor(bool _bSuccess)
    {
        // Green for success and red for failure, applied to the inspector-assigned background
        // image.
        m_bgImage.Color = _bSuccess ? s_cSuccessColor : s_cFailureColor;
    }

    // ---------------------------------
    //  ライフサイクル
    // ---------------------------------


    protected override async UniTask DoAdditionalAsyncInit(System.Threading.CancellationToken _cancellationToken)
    {
        await base.DoAdditionalAsyncInit(_cancellationToken);
        // Must finish before the checks begin; the panel setup runs after it.
        await App.Core.PersistentUIControllerGF.AwaitPreLoadAll(_cancellationToken);    // App.CoreのCommon機能使う, ここだけはPMCインスタンス始まるので呼んでおく必要がある
        await SetupPanelProperties();
        
        try
        {
            // Every registered table: each row's ID is the CRC32 of its name.
            var register = await UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<App.Core.DataTableRegister>("BUILTINSCO_DATATABLEREGISTER").WithCancellation(_cancellationToken);
            // The built-in tables are checked before the bundle tables, and each table asset is
            // awaited in turn.
            foreach (var tableReference in System.Linq.Enumerable.Concat(register.builtinTables, register.bundleTables))
            {
                var table = await UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<Rensaren.Tool.DataTable.DataTableScriptableObject>(tableReference).WithCancellation(_cancellationToken);
                for (int i = 0; i < table.GetDataCount(); i++)
                {
                    // Each row compares CRC32.ComputeIntWithCheck of its key string with its
                    // stored key; a mismatch reports the table name and the key string.
                    Rensaren.Core.ExceptionCheck.Expected(Rensaren.Core.CRC32.ComputeIntWithCheck(table.GetKeyStringFromIndex(i)) == table.GetKeyFromIndex(i), "{0}: ID {1} is not the CRC32 of its name", table.name, table.GetKeyStringFromIndex(i));
                }
            }
        }
        finally
        {
            // Runs whether or not the loop finishes, so any exception leaving the checks,
            // including cancellation, leaves the background red.
            DisplayResultColor(false);
        }

        Debug.Log("Passed all data integrity checks!");
        // Reached only after every table was checked, overwriting the red set by the finally
        // block.
        DisplayResultColor(true);

        return;
    }

    protected override void DoDispose()
    {
        // The image is disposed and cleared before base disposal, and the null check makes a
        // second dispose a no-op.
        if (null != m_bgImage)
        {
            m_bgImage.Dispose();
            m_bgImage = null;
        }

        base.DoDispose();
    }
}
