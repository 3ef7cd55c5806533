// Stand-in for 2D Toolkit: tk2dTiledSprite, a sprite repeated over its dimensions (in pixels).
public class tk2dTiledSprite : tk2dBaseSprite
{
}
