/*
 * Draws a ring as a Futile facet node: nrOfSections quads between radius - thickness and radius,
 * each made of two triangles, all using one atlas element and one tint. The setters only flag the
 * mesh or the alpha as dirty. Redraw uses the incoming matrix, alpha and depth flags to decide on
 * a rebuild, and PopulateRenderLayer writes vertices, UVs and colours into the facets reserved in
 * the constructor.
 */
using UnityEngine;

namespace JalneRen
{
    public class Circle : FFacetNode
    {
        private FAtlasElement _element;

        protected UnityEngine.Color _color = Futile.white;
        protected UnityEngine.Color _alphaColor = Futile.white;

        private float _radius;
        private float _thickness;
        private int _nrOfSections;
        
        private bool _isMeshDirty;

        public Circle(string elementName, float radius, float thickness, int nrOfSections)
        {
            _element = Futile.atlasManager.GetElementWithName(elementName);
            _radius = radius;
            _thickness = thickness;
            _nrOfSections = nrOfSections;

            // Each section needs two triangles, so 32 sections reserve 64 triangle facets, or 192
            // vertices.
            this.Init(FFacetType.Triangle, _element.atlas, nrOfSections * 2);

            _isMeshDirty = true;
        }

        public virtual float radius
        {
            get
            {
                return _radius;
            }
            set
            {
                if (_radius != value)
                {
                    _radius = value;
                    _isMeshDirty = true;
                }
            }
        }

        public virtual UnityEngine.Color color
        {
            get
            {
                return _color;
            }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    _isAlphaDirty = true;
                }
            }
        }

        /// <summary>
        /// Write-only, and it marks the mesh dirty even when the value is unchanged.
        /// </summary>
        public virtual float thickness
        {
            set
            {
                _thickness = value;
                _isMeshDirty = true;
            }
        }

        public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
        {
            // Captured before UpdateDepthMatrixAlpha, so the flags as they stood coming in decide
            // whether to rebuild.
            bool wasMatrixDirty = _isMatrixDirty;
            bool wasAlphaDirty = _isAlphaDirty;

            this.UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);

            if (shouldUpdateDepth)
            {
                // A depth update may move the node's facets, so it also forces a rebuild below to
                // write the vertices at their new indices.
                UpdateFacets();
            }

            if (wasMatrixDirty || shouldForceDirty || shouldUpdateDepth)
            {
                _isMeshDirty = true;
            }

            if (wasAlphaDirty || shouldForceDirty)
            {
                _isMeshDirty = true;
                // Multiplies the colour by the concatenated alpha into _alphaColor, which every
                // vertex then uses.
                _color.ApplyMultipliedAlpha(ref _alphaColor, _concatenatedAlpha);
            }

            if (_isMeshDirty)
            {
                PopulateRenderLayer();
            }
        }

        public override void PopulateRenderLayer()
        {
            // Writes only when the node is on stage and has facets. Otherwise the dirty flag stays
            // set and the next Redraw tries again.
            if (this._isOnStage && _firstFacetIndex != -1)
            {
                _isMeshDirty = false;

                Vector3[] verts = _renderLayer.vertices;
                Vector2[] uvs = _renderLayer.uvs;
                UnityEngine.Color[] colors = _renderLayer.colors;

                float deltaAngle = Mathf.PI * 2.0f / _nrOfSections;
                // Triangle facets use 3 vertices each, so the first vertex is facet index × 3, and
                // each section fills 6 vertices in a row.
                int triIdx = _firstFacetIndex * 3;
                int vt1 = triIdx + 0, vt2 = triIdx + 1, vt3 = triIdx + 2, vt4 = triIdx + 3, vt5 = triIdx + 4, vt6 = triIdx + 5;
                for (int i = 0; i < _nrOfSections; ++i)
                {
                    float angle = deltaAngle * i, nextAngle = deltaAngle * (i + 1);
                    // Points 1 and 4 are inner, 2 and 3 are outer, at this angle and the next.
                    // With 4 sections, radius 10 and thickness 2, section 0 gives (8,0), (10,0),
                    // (0,10) and (0,8).
                    float x1 = Mathf.Cos(angle) * (_radius - _thickness), y1 = Mathf.Sin(angle) * (_radius - _thickness), x2 = Mathf.Cos(angle) * _radius, y2 = Mathf.Sin(angle) * _radius, x3 = Mathf.Cos(nextAngle) * _radius, y3 = Mathf.Sin(nextAngle) * _radius, x4 = Mathf.Cos(nextAngle) * (_radius - _thickness), y4 = Mathf.Sin(nextAngle) * (_radius - _thickness);

                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref verts[vt1], new UnityEngine.Vector2(x1, y1), _meshZ);
                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref verts[vt2], new UnityEngine.Vector2(x2, y2), _meshZ);
                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref verts[vt3], new UnityEngine.Vector2(x3, y3), _meshZ);
                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref verts[vt4], new UnityEngine.Vector2(x1, y1), _meshZ);
                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref verts[vt5], new UnityEngine.Vector2(x3, y3), _meshZ);
                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref verts[vt6], new UnityEngine.Vector2(x4, y4), _meshZ);

                    // Maps the element's UV rectangle onto each quad: the inner start is
                    // bottom-left, the outer start top-left, the outer end top-right and the inner
                    // end bottom-right.
                    uvs[vt1] = _element.uvBottomLeft;
                    uvs[vt2] = _element.uvTopLeft;
                    uvs[vt3] = _element.uvTopRight;
                    uvs[vt4] = _element.uvBottomLeft;
                    uvs[vt5] = _element.uvTopRight;
                    uvs[vt6] = _element.uvBottomRight;

                    colors[vt1] = _alphaColor;
                    colors[vt2] = _alphaColor;
                    colors[vt3] = _alphaColor;
                    colors[vt4] = _alphaColor;
                    colors[vt5] = _alphaColor;
                    colors[vt6] = _alphaColor;

                    vt1 += 6;
                    vt2 += 6;
                    vt3 += 6;
                    vt4 += 6;
                    vt5 += 6;
                    vt6 += 6;
                }

                _renderLayer.HandleVertsChange();
            }
        }
    }
}
