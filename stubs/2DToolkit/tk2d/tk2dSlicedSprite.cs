// Stand-in for 2D Toolkit: tk2dSlicedSprite, a nine-sliced sprite stretched to its dimensions (in pixels).
public class tk2dSlicedSprite : tk2dBaseSprite
{
}
