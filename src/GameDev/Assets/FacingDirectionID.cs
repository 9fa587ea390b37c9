public enum FacingDirectionID
{
	Right,
	Left,
	FlippingLeft,
	FlippingRight,
}
