using System.Collections.Generic;
using System.Threading;

using Cysharp.Threading.Tasks;

using DataTableDifficulty = App.DataTableDifficulty;
using DataTableLocalizedAsset = App.DataTableLocalizedAsset;

using UnityEngine;
using UnityEngine.UI;
using App;

/// <summary>
/// Shows difficulty icons, one image per difficulty entry. Async init first waits until the data
/// table is available. Then, for each difficulty ID except NONE, it creates the image at the
/// entry's index, loads its localized sprite (list or regular icon), records the ID as valid and
/// waits for that load to finish. Icons therefore load one at a time in enum order.
/// ShowDifficultyIDExclusive turns on only the matching image among recorded IDs, and ShowAll turns
/// on every image.
/// </summary>
public class UXDifficultyImageSet : UXFormattedComponent
{
    #region Override : UXFormattedComponent

    /// <summary>
    /// Creation is not run from Awake, so the owner decides when init starts.
    /// </summary>
    protected override bool RunCreateOnAwake
    {
        get { return false; }
    }

    protected override System.Func<CancellationToken, UniTask> AsyncInitFunc
    {
        get { return AsyncInit; }
    }

    #endregion Override : UXFormattedComponent

    #region 인스펙터

    private DataTableDifficulty m_dataTableDifficulty;

    [SerializeField]
    private UXLocalizedAddressableSpriteImage[] m_imageArray;

    [SerializeField]
    private bool m_useListIcons;

    #endregion 인스펙터

    private List<DataTableDifficulty.ID> m_validIDList;

    /// <summary>
    /// Starting at NONE means assigning NONE before any other value changes nothing.
    /// </summary>
    private DataTableDifficulty.ID m_eCachedShowDifficultyID = DataTableDifficulty.ID.NONE;

    /// <summary>
    /// 배타적으로(한 번에 1개만) 난이도를 보여줍니다.
    /// </summary>
    public DataTableDifficulty.ID ShowDifficultyIDExclusive
    {
        set
        {
            // Only IDs already recorded during init are toggled, so images whose load has not been
            // reached keep their current active state.
            if (value == m_eCachedShowDifficultyID)
                return;


            foreach (DataTableDifficulty.ID id in m_validIDList)
            {
                // The image slot comes from the table entry's index, not from the enum's position.
                int imageIndex = m_dataTableDifficulty.Data(id).index;
                m_imageArray[imageIndex].gameObject.SetActive((value == id));
            }

            m_eCachedShowDifficultyID = value;
        }
    }

    /// <summary>
    /// 모든 난이도 표시.
    /// </summary>
    public void ShowAll()
    {
        // The cached exclusive ID is not reset here, so reassigning the same ID after ShowAll is
        // skipped and the other images stay visible.
        for (int i = 0; i < m_imageArray.Length; i++)
            m_imageArray[i].gameObject.SetActive(true);
    }

    #region 라이프사이클

    private async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        // The cancellation token ends this wait and the later per-image waits.
        await UniTask.WaitUntil(() => App.Core.DataTable.isInstancing, PlayerLoopTiming.Update, _cancellationToken);

        m_dataTableDifficulty = App.Core.DataTable.Instance.GetTable<DataTableDifficulty>();

        // 난이도 데이터 셋의 설정 값 조정
        int difficultyCount = m_dataTableDifficulty.Count - 1;
        // The capacity is only a starting size; the list grows if more IDs are added.
        m_validIDList = new List<DataTableDifficulty.ID>(difficultyCount);

        DataTableDifficulty.ID[] difficultyIDArray = EnumUtils.GetValues<DataTableDifficulty.ID>();
        foreach (DataTableDifficulty.ID eDiffID in difficultyIDArray)
        {
            // Disposal (destruction too) clears the image array; the loading ends there.
            if (null == m_imageArray)
                return;

            if (eDiffID == DataTableDifficulty.ID.NONE)
                continue;

            DataTableDifficulty.DataPack difficultyDatum = m_dataTableDifficulty.Data(eDiffID);
            m_imageArray[difficultyDatum.index].Create();
            // The icon field chosen depends on m_useListIcons and is cast to a localized asset ID.
            var localizedID = (
                (DataTableLocalizedAsset.ID)
                (
                    m_useListIcons
                        ? difficultyDatum.localizedListIconID
                        : difficultyDatum.localizedIconID
                    )
            );
            m_imageArray[difficultyDatum.index].LoadLocalizedSprite(localizedID);

            // The ID is recorded once its load has started but before it ends, so the exclusive
            // setter may toggle an image still loading.
            m_validIDList.Add(eDiffID);

            // The wait also ends when disposal nulls the array, letting the next pass return at
            // the null check.
            await UniTask.WaitUntil(() => null == m_imageArray || !m_imageArray[difficultyDatum.index].IsLoading
                                  , PlayerLoopTiming.Update
                                  , _cancellationToken
                                  );
        }
    }

    /// <summary>
    /// Nulling the image array here is what the running AsyncInit watches to stop early.
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();

        if (m_imageArray != null)
        {
            for (int i = 0; i < m_imageArray.Length; i++)
            {
                if (null == m_imageArray[i])
                    continue;

                m_imageArray[i].Dispose();
                m_imageArray[i] = null;
            }

            m_imageArray = null;
        }

        if (m_validIDList != null)
        {
            m_validIDList.Clear();
            m_validIDList = null;
        }
    }

    #endregion 라이프사이클
}
