/*
 * Fog-of-war minimap for the character it is attached to. Update marks tilemap cells within the
 * sight radius as discovered. On repaint, OnGUI draws every cell into a render texture at four
 * pixels per tile, colored by whether it is discovered and walkable, with the character's cell in
 * green, and then shows that texture in the top-left corner. Start must run first, because it
 * sizes the discovered grid and the textures from the tilemap.
 */
using UnityEngine;

public class Minimap : MonoBehaviour
{
    private RenderTexture mapTexture;
    private Camera mapCamera;

    private int width;
    private int height;

    private Texture2D tileTexture;
    private bool[,] discovered;

    /// <summary>
    /// Default sight radius in cells, replaced by the character's "sight" stat when that stat is
    /// present.
    /// </summary>
    private int radius = 5;
    private GameCharacter myCharacter;

    void Start()
    {
        width = Tilemap.instance.Width;
        height = Tilemap.instance.Height;
        discovered = new bool[width, height];

        myCharacter = GetComponent<GameCharacter>();
        if (myCharacter != null && myCharacter.HasStat("sight"))
        {
            // int.Parse throws FormatException if the stat is not a whole number.
            radius = int.Parse(myCharacter.GetStat("sight"));
        }

        mapTexture = new RenderTexture(width * 4, height * 4, 24);
        mapCamera = gameObject.AddComponent<Camera>();
        mapCamera.targetTexture = mapTexture;
        // A culling mask of 0 renders no layers, so the texture is filled only by DrawBlock.
        mapCamera.cullingMask = 0;
        mapCamera.isOrthoGraphic = true;
        mapCamera.orthographicSize = height * 4;
        
        // One plain 4x4 texture, tinted for each block by the color passed to DrawTexture.
        tileTexture = new Texture2D(4, 4);
        Color[] colors = new Color[4 * 4];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = Color.gray;
        }
        tileTexture.SetPixels(colors);
        tileTexture.Apply();
    }

    private void UpdateTexture()
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Color c = Color.black;
                Tile tile = Tilemap.instance.GetTileAt(new Vector2(x, y));
                // Unknown or undiscovered cells stay black; discovered walkable cells are gray and
                // blocked cells are white.
                if (tile != null && discovered[x,y])
                {
                    if (tile.walkable)
                    {
                        c = Color.gray;
                    } else
                    {
                        c = Color.white;
                    }
                    
                }
                DrawBlock(x, y, c);
            }
        }
        if (myCharacter != null)
        {
            DrawBlock((int)myCharacter.position.x, (int)myCharacter.position.y, Color.green);
        }
    }

    void Update()
    {
        if (myCharacter != null)
        {
            int x = (int)myCharacter.position.x;
            int y = (int)myCharacter.position.y;
            
            for (int nx = x - radius; nx < x + radius; nx++)
            {
                for (int ny = y - radius; ny < y + radius; ny++)
                {
                    // Only cells inside the grid and closer than radius to the character's
                    // position are marked, which gives a round revealed area.
                    if (nx >= 0 && ny >= 0 && nx < width && ny < height && Vector2.Distance(new Vector2(nx, ny), myCharacter.position) < radius)
                    {
                        discovered[nx, ny] = true;
                    }
                }

            }
        }
    }

    private void DrawBlock(int x, int y, Color color)
    {
        // The pixel matrix puts y = 0 at the top, so rows are flipped. For example, with height
        // 10, tile row 0 is drawn at pixel y 36.
        Rect position = new Rect(x * 4, (height - y - 1) * 4, 4, 4);
        Graphics.DrawTexture(position, tileTexture, new Rect(0, 0, 4, 4), 0, 0, 0, 0, color);
    }

    private void OnGUI()
    {
        // Drawing happens only on the repaint event, since OnGUI also runs for input events.
        if (Event.current.type == EventType.Repaint)
        {
            // The blocks are drawn into the map texture, in its own pixels, before it is shown.
            RenderTexture.active = mapTexture;
            GL.PushMatrix();
            GL.LoadPixelMatrix(0, width * 4, height * 4, 0);
            UpdateTexture();
            GL.PopMatrix();
            RenderTexture.active = null;
            // The texture, at four pixels per tile, is scaled and cropped into a fixed 128 by 128
            // box.
            GUI.DrawTexture(new Rect(0, 0, 128, 128), mapTexture, ScaleMode.ScaleAndCrop);
        }
    }

    private void OnDestroy()
    {
        Destroy(mapCamera);
        Destroy(mapTexture);
        Destroy(tileTexture);
    }
}
