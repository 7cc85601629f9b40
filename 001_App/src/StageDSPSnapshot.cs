/*
 * Read-only access to an SE snapshot ID from DataTableSESnapshot, NONE by default, and a
 * transition time defaulting to 1.0, both set in the inspector; StageHeader passes this component
 * on as the stage's default snapshot.
 */
using UnityEngine;
using Rensaren.GameFrame;
using App;
using App.Core;
using UniRx;
using Cysharp.Threading.Tasks;

[AddComponentMenu("App/Launcher/Cartridge/StageDSPSnapshot")]
public class StageDSPSnapshot : GameFrameBehaviour {
  public DataTableSESnapshot.ID ID {
    get { return dspSnapshotID; }
  }
  public float translationSeconds {
    get { return dspTranslationSeconds; }
  }

  [SerializeField]
  private DataTableSESnapshot.ID dspSnapshotID = DataTableSESnapshot.ID.NONE;
  [SerializeField]
  private float dspTranslationSeconds = 1.0f;
}
