// Direction in which an FSpacer lays out its children.
public enum FSpacerType
{
	Horizontal,
	Vertical
}
