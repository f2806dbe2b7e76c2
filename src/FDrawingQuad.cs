// A quad of a drawn border (FDrawingBorder only names it).
public class FDrawingQuad
{
}
