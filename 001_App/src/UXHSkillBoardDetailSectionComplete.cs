/*
 * Detail section for an unlocked skill, showing its preview movie and long explanation text. Its
 * async init creates the movie element, waits on Update timing until it reports created, and only
 * then creates the text. Refresh only assigns the movie ID and text ID taken from the skill datum.
 */
using System.Threading;

using Cysharp.Threading.Tasks;

using UnityEngine;

using App;
using App.Core;

public sealed class UXHSkillBoardDetailSectionComplete : UXHSkillBoardDetailSectionBase {

    /// <summary>
    /// Table fields are cast to their enum IDs; the elements show the content for the assigned IDs.
    /// </summary>
    public void Refresh(ref DataTableSkill.DataPack _skillDatum) {
        m_previewMovie.TargetMovieID         = EnumUtils.IntCast<DataTableMovie.ID>(_skillDatum.previewMovieID);
        m_longExplanationText.DataTableTextID = EnumUtils.IntCast<DataTableText.ID>(_skillDatum.longExplanationTextID);
    }

    #region Elements

    [SerializeField] UXManaImage   m_previewMovie;

    [SerializeField] UXDataTableText m_longExplanationText;

    #endregion Elements

    #region UXHSkillBoardDetailSectionBase

    protected override System.Func<System.Threading.CancellationToken, Cysharp.Threading.Tasks.UniTask> AsyncInitFunc {
        get {
            return AsyncInit;
        }
    }

    /// <summary>
    /// The text is created only after the movie reports created, so the two steps happen in order.
    /// </summary>
    private async UniTask AsyncInit(System.Threading.CancellationToken _cancellationToken) {
        m_previewMovie.Create();

        // Checked once per Update until the movie element is created.
        await UniTask.WaitUntil(() => {
            return m_previewMovie.IsCreated;
        },
        PlayerLoopTiming.Update);

        m_longExplanationText.Create();
    }

    protected override void DoDispose() {
        // Disposed in the reverse order of creation.
        if (null != m_longExplanationText) { m_longExplanationText.Dispose(); m_longExplanationText = null; }
        if (null != m_previewMovie       ) { m_previewMovie       .Dispose(); m_previewMovie        = null; }

        base.DoDispose();
    }

    #endregion UXHSkillBoardDetailSectionBase

}
