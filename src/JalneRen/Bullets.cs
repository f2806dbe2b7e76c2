/*
 * Keeps a fixed pool of bullet specks and draws each one as a quad of one atlas element in a
 * shared facet render layer. AddSpeck takes a free speck from the pool, or reuses one when the
 * pool is empty and overwriting is on, and sets its position, colour and lifetime. Update ages and
 * moves every live speck and puts expired ones back in the pool. Redraw decides whether the mesh
 * must be rebuilt, and PopulateRenderLayer writes four vertices for every slot. Facets are
 * allocated on the first AddSpeck, not in the constructor, and each slot keeps its own place in
 * the render layer whether it is live or not.
 */
using UnityEngine;

namespace JalneRen
{
    public class Bullets : FFacetNode
    {
        /// <summary>
        /// Fixed capacity. It sets the size of both arrays and the number of quads passed to Init.
        /// </summary>
        private int _maxParticleCount;
        /// <summary>
        /// Every speck slot in render order. Slot i always writes the quad that starts at vertex
        /// (_firstFacetIndex + i) * 4.
        /// </summary>
        private Speck[] _particles;
        /// <summary>
        /// Stack of free specks. Entries below _availableParticleCount are free. They are the same
        /// objects held in _particles.
        /// </summary>
        private Speck[] _availableParticles;
        private int _availableParticleCount;
        /// <summary>
        /// Reuse cursor for an empty pool. It walks down from _maxParticleCount - 1 and wraps back
        /// to the top after passing 0.
        /// </summary>
        private int _unavailableParticleIndex;
        /// <summary>
        /// Set by Update and by Redraw, and cleared when PopulateRenderLayer rebuilds the mesh.
        /// </summary>
        private bool _isMeshDirty;
        /// <summary>
        /// False until the first AddSpeck runs Init, so no facets exist before a bullet is added.
        /// </summary>
        private bool _hasInited;
        private FAtlasElement _element;
        /// <summary>
        /// While false, AddSpeck recomputes the cached size, UVs and corner offsets below from
        /// _element.
        /// </summary>
        public bool elementInitDone;
        public float elementHalfWidth;
        public float elementHalfHeight;
        public Vector2 uvTopLeft;
        public Vector2 uvTopRight;
        public Vector2 uvBottomRight;
        public Vector2 uvBottomLeft;
        public Vector2 initialTopLeft;
        public Vector2 initialTopRight;
        public Vector2 initialBottomRight;
        public Vector2 initialBottomLeft;
        /// <summary>
        /// Corner offsets from a speck's centre that PopulateRenderLayer adds to the speck
        /// position. They start as copies of the initial corners.
        /// </summary>
        public float resultTopLeftX;
        public float resultTopLeftY;
        public float resultTopRightX;
        public float resultTopRightY;
        public float resultBottomRightX;
        public float resultBottomRightY;
        public float resultBottomLeftX;
        public float resultBottomLeftY;
        /// <summary>
        /// With an empty pool, true reuses an existing speck and false drops the new bullet.
        /// </summary>
        public bool shouldNewParticlesOverwriteExistingParticles = true;

        /// <summary>
        /// Fills both arrays with the same new Speck objects, so the pool starts full with count =
        /// max and every slot is free.
        /// </summary>
        public Bullets(int maxParticleCount) : base()
        {
            this._maxParticleCount = maxParticleCount;
            this._particles = new Speck[this._maxParticleCount];
            this._availableParticles = new Speck[this._maxParticleCount];
            this._availableParticleCount = this._maxParticleCount;
            this._unavailableParticleIndex = this._maxParticleCount - 1;

            for (int i = 0; i < this._maxParticleCount; i++)
            {
                this._particles[i] = this._availableParticles[i] = new Speck();
            }

            // The element is looked up here, but Init waits until AddSpeck, where the element's
            // atlas becomes the node's atlas.
            this._element = Futile.atlasManager.GetElementWithName("Bullet");
        }

        /// <summary>
        /// Exposes every slot, including inactive ones whose timeRemaining is 0 or less.
        /// </summary>
        public Speck[] bullets
        {
            get { return this._particles; }
        }

        /// <summary>
        /// Starts one bullet at yPos. When xStartPos and xEndPos differ, the speck eases sideways
        /// from start to end during Update; for example, (0, 40, y, 3) starts at x = 0 and slides
        /// to x = 40.
        /// </summary>
        public void AddSpeck(float xStartPos, float xEndPos, float yPos, int power)
        {
            if (this._hasInited)
            {
                // _element never changes, so after Init this compares the same atlas that Init was
                // given.
                if (this._element.atlas != this._atlas)
                {
                    throw new FutileException(
                        "All elements added to a particle system must be from the same atlas");
                }
            }
            else
            {
                this._hasInited = true;
                // Allocates one quad facet per pool slot, so all specks share one render layer.
                this.Init(FFacetType.Quad, this._element.atlas, this._maxParticleCount);
                // The stage only learns of the new facets if the node is already on it.
                if (this.stage != null)
                    this.stage.HandleFacetsChanged();
            }

            Speck speck;

            if (this._availableParticleCount == 0)
            {
                if (!this.shouldNewParticlesOverwriteExistingParticles)
                {
                    return;
                }

                // The pool is empty here, so the speck at the cursor is taken even though it is
                // still live, and it is then reset below.
                speck = this._availableParticles[this._unavailableParticleIndex--];

                if (this._unavailableParticleIndex < 0)
                {
                    this._unavailableParticleIndex = this._maxParticleCount - 1;
                }
            }
            else
            {
                // Pops the top of the free stack. With a count of 3, the speck at index 2 is taken
                // and the count becomes 2.
                this._availableParticleCount--;
                speck = this._availableParticles[this._availableParticleCount];
            }

            speck.x = xStartPos;

            speck.shifting = false;
            // Only a real sideways move turns shifting on. Equal start and end leave the speck
            // fixed in x.
            if (xStartPos != xEndPos)
            {
                speck.shifting = true;
                speck.shiftProgress = 0;
                speck.shiftStartX = xStartPos;
                speck.shiftEndX = xEndPos;
            }

            speck.y = yPos;
            speck.power = power;

            // Power 1 or below is grey. Higher powers step the hue by 0.1 per power point from
            // 0.2, wrapped by mod 1; for example, power 3 gives hue 0.5.
            if (power <= 1)
                speck.color = Color.grey;
            else
                speck.color = RXColor.ColorFromHSL(RXMath.Mod(0.2f + power * 0.1f, 1), 0.8f, 0.5f);

            speck.lifeTime = 1f;
            // A positive timeRemaining is what marks the speck as live for Update and
            // PopulateRenderLayer.
            speck.timeRemaining = 2;

            if (!this.elementInitDone)
            {
                this.elementHalfWidth = this._element.sourceSize.x * 0.5f;
                this.elementHalfHeight = this._element.sourceSize.y * 0.5f;

                this.uvTopLeft = this._element.uvTopLeft;
                this.uvTopRight = this._element.uvTopRight;
                this.uvBottomRight = this._element.uvBottomRight;
                this.uvBottomLeft = this._element.uvBottomLeft;

                // Corners are centred on the speck. A 10 by 6 element gives corners at (±5, ±3).
                this.initialTopLeft = new Vector2(-this.elementHalfWidth, this.elementHalfHeight);
                this.initialTopRight = new Vector2(this.elementHalfWidth, this.elementHalfHeight);
                this.initialBottomRight = new Vector2(this.elementHalfWidth, -this.elementHalfHeight);
                this.initialBottomLeft = new Vector2(-this.elementHalfWidth, -this.elementHalfHeight);

                this.resultTopLeftX = this.initialTopLeft.x;
                this.resultTopLeftY = this.initialTopLeft.y;
                this.resultTopRightX = this.initialTopRight.x;
                this.resultTopRightY = this.initialTopRight.y;
                this.resultBottomRightX = this.initialBottomRight.x;
                this.resultBottomRightY = this.initialBottomRight.y;
                this.resultBottomLeftX = this.initialBottomLeft.x;
                this.resultBottomLeftY = this.initialBottomLeft.y;
            }
        }

        /// <summary>
        /// Advances all live specks by time. Any speck whose remaining time is used up is pushed
        /// back on the free stack instead of moving.
        /// </summary>
        public void Update(float time)
        {
            for (int i = 0; i < this._maxParticleCount; i++)
            {
                Speck speck = this._particles[i];
                if (speck.timeRemaining > 0)
                {
                    // A speck with 0.3 left and time 0.5 expires this step instead of going
                    // negative.
                    if (speck.timeRemaining <= time)
                    {
                        this._availableParticles[this._availableParticleCount] = speck;
                        this._availableParticleCount++;
                        // Zero marks the slot inactive, so it is pushed back only once and is
                        // hidden when drawn.
                        speck.timeRemaining = 0.0f;
                    }
                    else
                    {
                        speck.timeRemaining -= time;
                        speck.lifeTime += time;

                        if (speck.shifting)
                        {
                            // Progress grows ten times faster than time, so a shift finishes after
                            // about 0.1 time units.
                            speck.shiftProgress += time * 10;
                            speck.x = NMMath.Lerp_ease(speck.shiftStartX, speck.shiftEndX, speck.shiftProgress,
                                EaseMethods.easeMethodInCirc);

                            // Snaps to the exact end so the eased value cannot leave x short of or
                            // past shiftEndX.
                            if (speck.shiftProgress >= 1)
                            {
                                speck.shifting = false;
                                speck.x = speck.shiftEndX;
                            }
                        }

                        // Every live speck moves up in y at the shared Core.bulletSpeed.
                        speck.y += Core.bulletSpeed * time;
                    }
                }
            }

            // Marked dirty every call, so each Redraw after an Update rebuilds the mesh.
            this._isMeshDirty = true;
        }

        public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
        {
            // Read before UpdateDepthMatrixAlpha so that a matrix change already pending still
            // counts after that call has run.
            bool wasMatrixDirty = this._isMatrixDirty;

            this.UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);

            if (shouldUpdateDepth)
            {
                // Depth updates can move this node's facets, so the facet indices are refreshed
                // first.
                this.UpdateFacets();
            }

            // Any matrix, forced or depth change moves every vertex, so the whole mesh must be
            // rewritten.
            if (wasMatrixDirty || shouldForceDirty || shouldUpdateDepth)
            {
                this._isMeshDirty = true;
            }

            if (this._isMeshDirty)
            {
                this.PopulateRenderLayer();
            }
        }

        // Called during Redraw:
        public override void PopulateRenderLayer()
        {
            // With no stage or no assigned facets (_firstFacetIndex of -1), there is no render
            // layer slot to write.
            if (!this._isOnStage || this._firstFacetIndex == -1)
            {
                return;
            }

            this._isMeshDirty = false;

            Vector3[] vertices = this._renderLayer.vertices;
            Vector2[] uvs = this._renderLayer.uvs;
            Color[] colors = this._renderLayer.colors;

            //cache these for slight speed boost
            float quadAA = this._concatenatedMatrix.a;
            float quadAB = this._concatenatedMatrix.b;
            float quadAC = this._concatenatedMatrix.c;
            float quadAD = this._concatenatedMatrix.d;
            float quadATx = this._concatenatedMatrix.tx;
            float quadATy = this._concatenatedMatrix.ty;

            // Four consecutive vertices per slot, in top-left, top-right, bottom-right,
            // bottom-left order. First facet 5 gives vertices 20 to 23.
            int vi = this._firstFacetIndex * 4;
            int vi1 = vi + 1;
            int vi2 = vi + 2;
            int vi3 = vi + 3;

            for (int i = 0; i < this._maxParticleCount; i++)
            {
                Speck speck = this._particles[i];

                if (speck.timeRemaining > 0)
                {
                    float resultVertX;
                    float resultVertY;

                    float xPos = speck.x;
                    float yPos = speck.y;

                    resultVertX = xPos + this.resultTopLeftX;
                    resultVertY = yPos + this.resultTopLeftY;

                    // Corner position is the speck centre plus the cached offset, then sent
                    // through the node's matrix.
                    vertices[vi] = new Vector3(resultVertX * quadAA + resultVertY * quadAC + quadATx,
                        resultVertX * quadAB + resultVertY * quadAD + quadATy, this._meshZ);

                    resultVertX = xPos + this.resultTopRightX;
                    resultVertY = yPos + this.resultTopRightY;

                    vertices[vi1] = new Vector3(resultVertX * quadAA + resultVertY * quadAC + quadATx,
                        resultVertX * quadAB + resultVertY * quadAD + quadATy, this._meshZ);

                    resultVertX = xPos + this.resultBottomRightX;
                    resultVertY = yPos + this.resultBottomRightY;

                    vertices[vi2] = new Vector3(resultVertX * quadAA + resultVertY * quadAC + quadATx,
                        resultVertX * quadAB + resultVertY * quadAD + quadATy, this._meshZ);

                    resultVertX = xPos + this.resultBottomLeftX;
                    resultVertY = yPos + this.resultBottomLeftY;

                    vertices[vi3] = new Vector3(resultVertX * quadAA + resultVertY * quadAC + quadATx,
                        resultVertX * quadAB + resultVertY * quadAD + quadATy, this._meshZ);

                    uvs[vi] = uvTopLeft;
                    uvs[vi1] = uvTopRight;
                    uvs[vi2] = uvBottomRight;
                    uvs[vi3] = uvBottomLeft;

                    colors[vi] = speck.color;
                    colors[vi1] = speck.color;
                    colors[vi2] = speck.color;
                    colors[vi3] = speck.color;
                }
                else
                {
                    // All four vertices collapse to one point, so the inactive slot's quad has no
                    // area and draws nothing.
                    vertices[vi].Set(50, 0, 1000000.0f);
                    vertices[vi1].Set(50, 0, 1000000.0f);
                    vertices[vi2].Set(50, 0, 1000000.0f);
                    vertices[vi3].Set(50, 0, 1000000.0f);
                }

                // Advances even for inactive slots, keeping every slot bound to its own quad.
                vi += 4;
                vi1 += 4;
                vi2 += 4;
                vi3 += 4;
            }

            //make sure to always do this if you modified the vertices or colors or uvs
            this._renderLayer.HandleVertsChange();
        }
    }
}
