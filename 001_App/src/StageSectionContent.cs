/*
 * On initialization, writes sectionNo into the text label; sectionNo stays -1 unless it is set.
 * OnClickSection runs the action stored in OnClickAct and does nothing when none is set.
 */
using System;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UniRx;
using Rensaren.GameFrame;
using App.Core;

[AddComponentMenu("App/Launcher/Cartridge/StageSectionContent")]
class StageSectionContent : LauncherCartridgeBase<StageSectionContent> {
  /// <summary> セクション番号 </summary>
  public int sectionNo = -1;

  public TextMeshProUGUI text;

  public Action OnClickAct { get; set; }

  public override void Register() {
    Entry(
      null,
      _initialize
    );
  }
  void _initialize(bool a) {
    text.text = $"{sectionNo}";
  }
  
  public void OnClickSection() {
    if (OnClickAct == null) {
      return;
    }
    OnClickAct();
  }
}
