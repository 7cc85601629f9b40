/*
 * A launcher cartridge whose entry callbacks do nothing yet; it only carries an inspector-editable
 * array of log entries and a hidden version string, both serialized with the component.
 */
using System;
using UnityEngine;
using UniRx;

[AddComponentMenu("App/Launcher/Cartridge/DriverEffectLog")]
internal class DriverEffectLog
: Rensaren.GameFrame.LauncherCartridgeBase<DriverEffectLog>
{
    public override void Register()
    {
        Entry(
            (_) => _firstTimeInitialize(_),
            (_) => _initialize(_)
        );
    }

    private void _firstTimeInitialize(UniRx.Unit _)
    {

    }

    private void _initialize(bool _)
    {

    }

    [HideInInspector]
    public string versionName = "Test";

    [Serializable]
    public class TempData : EffectLogData
    {

    }

    [SerializeField]
    private TempData[] logs;
}
