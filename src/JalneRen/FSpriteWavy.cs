/*
 * Draws a sprite as a vertical stack of quads whose side edges are pushed left or right by a
 * cosine wave, so the image sways while its base stays still. The constructor sizes a local vertex
 * buffer and asks the base class for one quad facet per section. Update advances the wave phase
 * each frame and marks the mesh dirty. PopulateRenderLayer then rebuilds every section's
 * positions, colors and UV band from that phase.
 */
using UnityEngine;

namespace JalneRen
{
	public class FSpriteWavy : FSprite
	{
		private int _nrOfSections;
		private int _nrOfVertices;

		Vector2[] _vertices;
		private float _amplitude = 1.5f;
		private float _speed = 5.0f;
		float _progress;
		public float speed;

		public FSpriteWavy (string elementName, int nrOfSections = 5) : base(elementName)
		{
			_nrOfSections = nrOfSections;
			// Each section is one quad, so it needs four vertices.
			_nrOfVertices = _nrOfSections * 4;
			_vertices = new Vector2[_nrOfVertices];
			
			Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), _nrOfSections);
		}

		public void Refresh()
		{
			_isMeshDirty = true;
		}

		public override void PopulateRenderLayer ()
		{
			if (!_isOnStage || _firstFacetIndex == -1) {
				return;
			}
			
			_isMeshDirty = false;
			
			int firstVertexIndex = _firstFacetIndex * 4;
			
			UpdateLocalVertices ();

			// Local vertex 0 is the top-left corner and vertex 3 is the bottom-left corner, so
			// this is the full sprite height that the sections split evenly.
			float totalHeight = _localVertices[0].y - _localVertices[3].y;
			float sectionHeight = totalHeight / _nrOfSections;

			for (int i = 0; i < _nrOfSections; i++) {
				// Each edge's offset depends on its own row index. The top edge of section i and
				// the bottom edge of section i+1 both use row i+1, so neighbouring quads share an
				// edge and no gap opens. At _progress 0, row 1 shifts by cos(5) * 1.5, about 0.43.
				float xOffset0 = Mathf.Cos((_progress + (i))    * _speed) * _amplitude;
				float xOffset1 = Mathf.Cos((_progress + (i + 1)) * _speed) * _amplitude;

				// The very bottom edge is pinned at zero offset, so the sprite's base never sways.
				if (i == 0)
				{
					xOffset0 = 0.0f;
				}

				// Vertices are written top-left, top-right, bottom-right, bottom-left, in the same
				// order as the base quad's local vertices.
				_vertices[i * 4    ].Set(_localVertices[0].x + xOffset1, _localVertices[3].y + (i+1) * sectionHeight);
				_vertices[i * 4 + 1].Set(_localVertices[1].x + xOffset1, _localVertices[3].y + (i+1) * sectionHeight);
				_vertices[i * 4 + 2].Set(_localVertices[2].x + xOffset0, _localVertices[3].y + (i+0) * sectionHeight);
				_vertices[i * 4 + 3].Set(_localVertices[3].x + xOffset0, _localVertices[3].y + (i+0) * sectionHeight);
			}

			Color[] colors = _renderLayer.colors; // you must get this once and only once for performance		
			Vector3[] verticeArray = _renderLayer.vertices; // you must get this once and only once for performance
			Vector2[] uvs = _renderLayer.uvs;

			float totalUVHeight = _element.uvTopLeft.y - _element.uvBottomLeft.y;
			// The texture is cut into the same number of horizontal bands as the mesh, so section
			// i shows band i of the image.
			float uvHeight = totalUVHeight / _nrOfSections;

			for (int i = 0; i < _nrOfSections; i++) {
				int vertexIndex = firstVertexIndex + i * 4;
				int vertexIndex1 = firstVertexIndex + i * 4 + 1;
				int vertexIndex2 = firstVertexIndex + i * 4 + 2;
				int vertexIndex3 = firstVertexIndex + i * 4 + 3;
				
				colors[vertexIndex] = _alphaColor;
				colors[vertexIndex1] = _alphaColor;
				colors[vertexIndex2] = _alphaColor;
				colors[vertexIndex3] = _alphaColor;
				
				_concatenatedMatrix.ApplyVector3FromLocalVector2 (ref verticeArray[vertexIndex ], _vertices[vertexIndex  - firstVertexIndex]);
				_concatenatedMatrix.ApplyVector3FromLocalVector2 (ref verticeArray[vertexIndex1], _vertices[vertexIndex1 - firstVertexIndex]);
				_concatenatedMatrix.ApplyVector3FromLocalVector2 (ref verticeArray[vertexIndex2], _vertices[vertexIndex2 - firstVertexIndex]);
				_concatenatedMatrix.ApplyVector3FromLocalVector2 (ref verticeArray[vertexIndex3], _vertices[vertexIndex3 - firstVertexIndex]);

				// Band i runs from uvBottomLeft.y + i * uvHeight up to the next band. Despite
				// their names, the upper vertices 0 and 1 take the larger v value held in bottom.
				float top = _element.uvBottomLeft.y + i * uvHeight;
				float bottom = _element.uvBottomLeft.y + (i + 1) * uvHeight;

				uvs[vertexIndex ].x = element.uvTopLeft.x;
				uvs[vertexIndex ].y = bottom;

				uvs[vertexIndex1].x = element.uvTopRight.x;
				uvs[vertexIndex1].y = bottom;

				uvs[vertexIndex2].x = element.uvBottomRight.x;
				uvs[vertexIndex2].y = top;

				uvs[vertexIndex3].x = element.uvBottomLeft.x;
				uvs[vertexIndex3].y = top;
			}
			
			// Signals the render layer that its vertex data was rewritten this frame.
			_renderLayer.HandleVertsChange();
		}

		public void Update(float time)
		{
			// The phase is raw accumulated time, and _speed scales it inside the cosine.
			_progress += time * 1.0f;

			// With a single section the only edge offsets are the pinned bottom and the top, so
			// this skips refreshing that case and hidden sprites.
			if (_nrOfSections > 1 && isVisible)
			{
				Refresh();
			}
		}
	}
}
