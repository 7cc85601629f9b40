/*
 * Turns controller button presses into advance or regress steps for a ring owner. Callers enable
 * input methods with SetCycleMethodActive, which rebuilds a compact array of the active ones. Each
 * update polls that array and calls the owner's AdvanceFromInput or RegressFromInput for the first
 * pressed button found. Creation does not run on Awake: Create(owner) must be called, so the owner
 * is set before the input cartridge is fetched.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Tool.DataTable;
using Unity.Mathematics;
using UnityEngine;


public class UXRingInputController : UXFormattedComponent
{
    /// <summary>
    /// Count equals the number of real actions before it, and Undefined sits past it.
    /// </summary>
    public enum Action
    {
        Nothing = 0,
        Advance,
        Regress,
        Count = 3,
        Undefined = 4
    }

    public enum CycleMethod
    {
        DPadHorizontal = 0,
        DPadVertical,
        ShoulderPads,
        ShoulderTriggers,
        StartButton,
        Count = 5,
        Undefined = 6
    }

    private const int c_nActionCount = (int)Action.Count;
    private const int c_nCycleMethodCount = (int)CycleMethod.Count;

    /// <summary>
    /// Indexed by CycleMethod value. Only the five values below Count are valid, so passing Count
    /// or Undefined to SetCycleMethodActive throws IndexOutOfRangeException.
    /// </summary>
    bool[] m_isCycleMethodSupported = new bool[c_nCycleMethodCount];

    /// <summary>
    /// Active methods in enum order, rebuilt on every change. The array is visible in the Inspector
    /// but cannot be edited there.
    /// </summary>
    [SerializeField]
    [InspectorReadOnly]
    private CycleMethod[] m_activeCycleMethodArray;

    GFCInput m_input;
    IControllableRing m_owner;

    public void SetCycleMethodActive(CycleMethod _eMethod, bool _bActive)
    {
        m_isCycleMethodSupported[(int)_eMethod] = _bActive;
        RebuildCycleMethodArray();
    }

    private void RebuildCycleMethodArray()
    {
        // Works in two passes: first count the enabled flags to size the array exactly, then fill
        // it in enum order. Example: enabling ShoulderPads and then DPadHorizontal gives
        // [DPadHorizontal, ShoulderPads], so D-pad presses are checked first.
        int nNumActive = 0;
        for (int nIndex = 0; nIndex < c_nCycleMethodCount; ++nIndex)
        {
            if (m_isCycleMethodSupported[nIndex])
            {
                ++nNumActive;
            }
        }

        m_activeCycleMethodArray = new CycleMethod[nNumActive];

        int nActiveIndex = 0;
        for (int nIndex = 0; nIndex < c_nCycleMethodCount; ++nIndex)
        {
            if (m_isCycleMethodSupported[nIndex])
            {
                m_activeCycleMethodArray[nActiveIndex] = (CycleMethod)nIndex;
                ++nActiveIndex;
            }
        }
    }

    private Action PollInput()
    {
        // A null array means no method has been set, so polling yields no action.
        if (null == m_activeCycleMethodArray)
        {
            return Action.Nothing;
        }

        // Returns on the first hit, so there is at most one action per frame. Within a method, the
        // left, down, L1 or L2 button is checked before its opposite, so pressing both buttons in
        // one frame regresses.
        for (int i = 0; i < m_activeCycleMethodArray.Length; ++i)
        {
            switch (m_activeCycleMethodArray[i])
            {
                case CycleMethod.DPadHorizontal:
                    if (m_input.ButtonDown(GFCInput.ButtonType.PadLeft))
                    {
                        return Action.Regress;
                    }
                    else if (m_input.ButtonDown(GFCInput.ButtonType.PadRight))
                    {
                        return Action.Advance;
                    }
                    break;
                case CycleMethod.DPadVertical:
                    if (m_input.ButtonDown(GFCInput.ButtonType.PadDown))
                    {
                        return Action.Regress;
                    }
                    else if (m_input.ButtonDown(GFCInput.ButtonType.PadUp))
                    {
                        return Action.Advance;
                    }
                    break;
                case CycleMethod.ShoulderPads:
                    if (m_input.ButtonDown(GFCInput.ButtonType.L1))
                    {
                        return Action.Regress;
                    }
                    else if (m_input.ButtonDown(GFCInput.ButtonType.R1))
                    {
                        return Action.Advance;
                    }
                    break;
                case CycleMethod.ShoulderTriggers:
                    if (m_input.ButtonDown(GFCInput.ButtonType.L2))
                    {
                        return Action.Regress;
                    }
                    else if (m_input.ButtonDown(GFCInput.ButtonType.R2))
                    {
                        return Action.Advance;
                    }
                    break;
                case CycleMethod.StartButton:
                    // Start can only advance; this method has no regress button.
                    if (m_input.ButtonDown(GFCInput.ButtonType.START))
                    {
                        return Action.Advance;
                    }
                    break;
                default:
                    // Reached only for values outside the five handled methods; the loop then
                    // moves on to the next entry.
                    Debug.LogError(string.Format("Unimplemented method: {0}!", m_activeCycleMethodArray[i].ToString()));
                    break;
            }
        }
        return Action.Nothing;
    }

    /// <summary>
    /// Turns off creation on Awake, so the Create overload that takes an owner is the one that
    /// runs.
    /// </summary>
    protected override bool RunCreateOnAwake { get { return false; } }

    public void Create(IControllableRing _owner)
    {
        m_owner = _owner;
        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        m_input = GameFrame.GetCartridge<GFCInput>();
    }

    /// <summary>
    /// Each read of this property returns a new delegate wrapping _update.
    /// </summary>
    protected override System.Action<float> UpdateAction
    {
        get
        {
            return new System.Action<float>(_update);
        }
    }
    private void _update(float _fDeltaTime)
    {
        // Nothing leaves the owner untouched; only Advance and Regress reach it.
        Action eAction = PollInput();
        switch (eAction)
        {
            case Action.Advance:
                m_owner.AdvanceFromInput();
                break;
            case Action.Regress:
                m_owner.RegressFromInput();
                break;
        }
    }

    protected override void DoDispose()
    {
        m_owner = null;
        m_input = null;
        base.DoDispose();
    }
}
