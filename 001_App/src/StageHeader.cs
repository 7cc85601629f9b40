/*
 * In Awake, hands the stage's Volume to GameManager and its SE snapshot component to
 * MissionUnitility as the default snapshot. Either step is skipped while its field is unassigned.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Rensaren.GameFrame;
using App.Core;

[AddComponentMenu("App/Launcher/Cartridge/StageHeader")]
public class StageHeader : GameFrameBehaviour {
  [SerializeField]
  Volume _volume = null;
  [SerializeField]
  StageDSPSnapshot dspSnapshotObject = null;

  public Volume volume {
    get { return _volume; }
    set { _volume = value; }
  }
  public StageDSPSnapshot dspSnapshot {
    get { return dspSnapshotObject; }
    set { dspSnapshotObject = value; }
  }

  void Awake() {
    // ボリューム
    if (_volume != null) {
      GameManager.Instance.volume = _volume;
    }

    // DSPスナップショット
    if (dspSnapshotObject != null) {
      MissionUnitility.SetDefaultSnapshot(dspSnapshotObject);
    }
  }
}
