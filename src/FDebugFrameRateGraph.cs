// Frame rate graph that the secret window keeps a field for (only named there).
public class FDebugFrameRateGraph
{
}
