using UnityEngine;

/// <summary>読み込み専用インスペクタ属性</summary>
public class InspectorReadOnlyAttribute: PropertyAttribute
{
}
