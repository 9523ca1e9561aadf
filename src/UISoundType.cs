public enum UISoundType
{
	ButtonClick,
	SuccessfulSale
}
