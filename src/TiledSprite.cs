/*
 * Draws one atlas element repeated over a tilesX by tilesY grid, with each tile as its own quad of
 * the same FSprite. UpdateLocalVertices computes four local corners per tile into _gridVertices in
 * top-left, top-right, bottom-right, bottom-left order, with tiles in row-major order.
 * PopulateRenderLayer then writes each tile's color, transformed position and UVs into the render
 * layer, starting at the sprite's first facet. Refresh marks the mesh dirty without recomputing
 * the corners.
 */
using UnityEngine;

public class TiledSprite : FSprite
{
    /// <summary>
    /// Holds 4 local-space corners per tile, indexed as tileIndex * 4 plus 0 to 3 in top-left,
    /// top-right, bottom-right, bottom-left order.
    /// </summary>
    private Vector2[] _gridVertices;

    private int _nrOfVertices;

    private int _tilesX;

    private int _tilesY;

    public TiledSprite(string elementName, int tilesX, int tilesY)
    {
        this._tilesX = tilesX;
        this._tilesY = tilesY;
        int facetsInSegment = tilesX * tilesY;
        // Reserves one quad facet per tile, so a 3 by 2 grid takes 6 quads and 24 vertices.
        base.Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), facetsInSegment);
        this._nrOfVertices = tilesX * tilesY * 4;
        this._gridVertices = new Vector2[this._nrOfVertices];
        // Setting the alpha flag makes the base class compute _alphaColor, which every tile vertex
        // uses.
        this._isAlphaDirty = true;
        this.UpdateLocalVertices();
    }

    public virtual int tilesX
    {
        get
        {
            return this._tilesX;
        }
    }

    public virtual int tilesY
    {
        get
        {
            return this._tilesY;
        }
    }

    public void Refresh()
    {
        // Only the mesh flag is set here, and _gridVertices is not recomputed, so changes to the
        // local size or anchor need UpdateLocalVertices.
        this._isMeshDirty = true;
    }

    public override void UpdateLocalVertices()
    {
        // This check skips the grid when UpdateLocalVertices is called before the constructor
        // allocates the array.
        if (this._gridVertices != null)
        {
            // Example: a 32×16 element in a 3×2 grid gives a 96×32 total size. An anchor of 0.5
            // puts the start at (-48, -16), and each tile is again 32×16.
            float widthTotal = this.element.sourceSize.x * this._tilesX;
            float heightTotal = this.element.sourceSize.y * this._tilesY;
            float pivotStartX = -this._anchorX * widthTotal;
            float pivotStartY = -this._anchorY * heightTotal;
            float tileWidth = widthTotal / this._tilesX;
            float tileHeight = heightTotal / this._tilesY;
            for (int j = 0; j < this._tilesY; j++)
            {
                for (int i = 0; i < this._tilesX; i++)
                {
                    // Tiles are numbered row by row from the bottom row (j = 0). With tilesX 3,
                    // tile (i=1, j=1) has index 4 and owns corners 16 to 19. Tile (1, 0) spans x
                    // -16 to 16 and y -16 to 0 in the example above.
                    int tileIndex = j * this._tilesX + i;
                    int topLeft = tileIndex * 4;
                    int topRight = tileIndex * 4 + 1;
                    int bottomRight = tileIndex * 4 + 2;
                    int bottomLeft = tileIndex * 4 + 3;
                    this._gridVertices[topLeft].x = pivotStartX + tileWidth * i;
                    this._gridVertices[topLeft].y = pivotStartY + tileHeight * j + tileHeight;
                    this._gridVertices[topRight].x = pivotStartX + tileWidth * i + tileWidth;
                    this._gridVertices[topRight].y = pivotStartY + tileHeight * j + tileHeight;
                    this._gridVertices[bottomRight].x = pivotStartX + tileWidth * i + tileWidth;
                    this._gridVertices[bottomRight].y = pivotStartY + tileHeight * j;
                    this._gridVertices[bottomLeft].x = pivotStartX + tileWidth * i;
                    this._gridVertices[bottomLeft].y = pivotStartY + tileHeight * j;
                }
            }
        }
        base.UpdateLocalVertices();
    }

    public override void PopulateRenderLayer()
    {
        // Nothing is written until the sprite is on stage and has been given a facet slot in a
        // render layer.
        if (!this._isOnStage || this._firstFacetIndex == -1)
        {
            return;
        }
        this._isMeshDirty = false;
        // This value is a vertex offset, not a facet count, because each quad uses 4 vertices; a
        // first facet index of 10 starts at vertex 40.
        int firstVertexIndex = this._firstFacetIndex * 4;
        Color[] colors = this._renderLayer.colors;
        for (int j = 0; j < this._tilesY; j++)
        {
            for (int i = 0; i < this._tilesX; i++)
            {
                int tileIndex = j * this._tilesX + i;
                int topLeft = firstVertexIndex + tileIndex * 4;
                int topRight = firstVertexIndex + tileIndex * 4 + 1;
                int bottomRight = firstVertexIndex + tileIndex * 4 + 2;
                int bottomLeft = firstVertexIndex + tileIndex * 4 + 3;
                // All tiles share one color, so tinting or fading affects the whole grid evenly.
                colors[topLeft] = this._alphaColor;
                colors[topRight] = this._alphaColor;
                colors[bottomRight] = this._alphaColor;
                colors[bottomLeft] = this._alphaColor;
            }
        }
        Vector3[] vertices = this._renderLayer.vertices;
        for (int k = 0; k < this._tilesY; k++)
        {
            for (int l = 0; l < this._tilesX; l++)
            {
                int tileIndex = k * this._tilesX + l;
                int topLeft = firstVertexIndex + tileIndex * 4;
                int topRight = firstVertexIndex + tileIndex * 4 + 1;
                int bottomRight = firstVertexIndex + tileIndex * 4 + 2;
                int bottomLeft = firstVertexIndex + tileIndex * 4 + 3;
                // Subtracting the offset maps the layer slot back to the local grid index. The
                // concatenated matrix then places each corner in layer space with z set to 0.
                this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[topLeft], this._gridVertices[topLeft - firstVertexIndex], 0f);
                this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[topRight], this._gridVertices[topRight - firstVertexIndex], 0f);
                this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[bottomRight], this._gridVertices[bottomRight - firstVertexIndex], 0f);
                this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[bottomLeft], this._gridVertices[bottomLeft - firstVertexIndex], 0f);
            }
        }
        Vector2[] uVs = this._renderLayer.uvs;
        for (int m = 0; m < this._tilesY; m++)
        {
            for (int n = 0; n < this._tilesX; n++)
            {
                int tileIndex = m * this._tilesX + n;
                int topLeft = firstVertexIndex + tileIndex * 4;
                int topRight = firstVertexIndex + tileIndex * 4 + 1;
                int bottomRight = firstVertexIndex + tileIndex * 4 + 2;
                int bottomLeft = firstVertexIndex + tileIndex * 4 + 3;
                // Every tile gets the element's full UV rectangle, so the whole image repeats in
                // each cell instead of stretching across the grid.
                uVs[topLeft] = this._element.uvTopLeft;
                uVs[topRight] = this._element.uvTopRight;
                uVs[bottomRight] = this._element.uvBottomRight;
                uVs[bottomLeft] = this._element.uvBottomLeft;
            }
        }
        // Tells the render layer that its vertex, color and UV arrays have changed.
        this._renderLayer.HandleVertsChange();
    }
}
