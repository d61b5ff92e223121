namespace AnimationOrTween
{
	/// <summary>
	/// Animation or tween activation method.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Members take the values 0 to 13 in listed order.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	};
}
