using UnityEngine;

/// <summary>
/// インスぺクタから編集不可にする属性
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
