/*
 * Defines a field attribute, repeatable on one field, that stores two constructor strings: a
 * method name and the label for its button.
 */
using System;
using UnityEngine;

/// <summary>
/// AllowMultiple lets one field carry several buttons.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public sealed class ButtonAttribute : PropertyAttribute {

	/// <summary>
	/// メソッド名
	/// </summary>
	public string buttonFunction;
	/// <summary>
	/// ボタンにつける名前
	/// </summary>
	public string buttonName;
	public ButtonAttribute (string _function, string _name) {
		// 処理を登録
		buttonFunction = _function;
		// ボタンの名前を登録
		buttonName = _name;
	}	
}
