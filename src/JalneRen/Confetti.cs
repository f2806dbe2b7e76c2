/*
 * Runs a fixed-size pool of confetti particles, each drawn as one quad in a single render layer.
 * AddConfetti takes a free particle from a stack, or, when the pool is full and overwriting is
 * allowed, the slot at a cycling cursor, and seeds its position, velocity, lifetime, scale and
 * corners. Update ages, moves and spins live particles and pushes expired ones back onto the
 * stack. PopulateRenderLayer turns every slot into four transformed vertices. The atlas and facet
 * count are set by the first AddConfetti, so nothing draws before then.
 */
using UnityEngine;

namespace JalneRen{
	public class Confetti : FFacetNode {
		private int _maxParticleCount;
		/// <summary>
		/// Fixed order of all particles; particle i always owns the four vertices starting at
		/// (_firstFacetIndex + i) * 4 in the render layer.
		/// </summary>
		private Snippet[] _particles;
		/// <summary>
		/// Stack of free particles: entries below _availableParticleCount are free, and the top of
		/// the stack is at _availableParticleCount - 1.
		/// </summary>
		private Snippet[] _availableParticles;
		private int _availableParticleCount;
		/// <summary>
		/// Cursor into _availableParticles, used only while the pool is empty; it walks downward
		/// and wraps to the last index.
		/// </summary>
		private int _unavailableParticleIndex;
		/// <summary>
		/// Set by Update and Reset, and by Redraw on matrix or depth changes; cleared when
		/// PopulateRenderLayer rewrites the mesh.
		/// </summary>
		private bool _isMeshDirty;

		public float accelX;
		/// <summary>
		/// Added to vertical velocity on each Update call once a particle's delay has run out.
		/// </summary>
		public float accelY = -5;

		private bool _hasInited;
		public Color color;

		/// <summary>
		/// When false, AddConfetti drops new particles without effect while the pool is full.
		/// </summary>
		public bool shouldNewParticlesOverwriteExistingParticles = true;

		public Confetti(int maxParticleCount) {
			_maxParticleCount = maxParticleCount;
			_particles = new Snippet[_maxParticleCount];
			_availableParticles = new Snippet[_maxParticleCount];
			_availableParticleCount = _maxParticleCount;
			_unavailableParticleIndex = _maxParticleCount - 1;
			for (int i = 0; i < _maxParticleCount; ++i) {
				// Both arrays hold the same objects, so every particle starts free; with 3 slots,
				// the first AddConfetti takes index 2.
				_particles[i] = _availableParticles[i] = new Snippet();
			}
		}

		public int maxParticleCount {
			get {
				return _maxParticleCount;
			}
		}

		public int availableParticleCount {
			get {
				return _availableParticleCount;
			}
		}

		public void AddConfetti(float x, float y, FAtlasElement element, Color startColor, float scale = 1f) {
			// Picks a random launch velocity: horizontal in -80..80, vertical in -25..150.
			AddConfetti(x, y, NMRandom.Range(-80, 80), NMRandom.Range(-25, 150), element, startColor, scale);
		}

		public void AddConfetti(float x, float y, float vx, float vy, FAtlasElement element, Color startColor, float scale = 1f) {
			// The first call fixes the atlas; an element from another atlas then throws, because
			// all quads share one render layer.
			if (_hasInited) {
				if (element.atlas != _atlas) {
					throw new FutileException("All elements added to a particle system must be from the same atlas");
				}
			}
			else {
				_hasInited = true;
				// Allocates one quad facet per pool slot, so the layer size never changes after
				// this call.
				Init(FFacetType.Quad, element.atlas, _maxParticleCount);
				if (stage != null) {
					// If the node is already on a stage, this tells the stage that the facet
					// layout changed so the new quads are picked up.
					stage.HandleFacetsChanged();
				}
			}

			Snippet particle;
			if (_availableParticleCount == 0) {
				if(!shouldNewParticlesOverwriteExistingParticles) {
					return;
				}

				// With the pool full, the slot under the cursor is reused and the cursor moves
				// down; with 4 slots the order is 3, 2, 1, 0, 3 and so on.
				particle = _availableParticles[_unavailableParticleIndex--];
				if (_unavailableParticleIndex < 0) {
					_unavailableParticleIndex = _maxParticleCount - 1;
				}
			}
			else {
				--_availableParticleCount;
				// Pops the top of the free stack.
				particle = _availableParticles[_availableParticleCount];
			}
			particle.velocity.x = vx;
			particle.velocity.y = vy;
			particle.x = x;
			// baseX holds the drifting position, and Update adds the sideways wobble on top of it
			// to get x.
			particle.baseX = x;
			// gameY leaves out the offsetY that Update adds into y, so the offset can change from
			// frame to frame without piling up.
			particle.gameY = y;
			particle.waggle = NMRandom.Float(1000);
			// Maps a screen-centred x to 0..1: x = -halfWidth gives 0 and x = 0 gives 0.5, which
			// makes the maximum delay 0.15 s.
			float normalizedX = (x + Futile.screen.halfWidth)/(Futile.screen.width);
			float maxDelay = NMMath.Lerp(0.1f, 0.2f, normalizedX);
			// While delay is positive the particle neither moves nor draws.
			particle.delay = NMRandom.Range(0, maxDelay);
			// Lifetime in seconds; a positive value is what marks the particle as live.
			particle.timeRemaining = NMRandom.Range(1f, 2f);
			particle.scaleOffset = NMRandom.Float(100);
			particle.scaleX = NMRandom.Range(0.75f, 1.25f) * scale;
			// scaleY keeps the spawn scale, and Update uses it as the amplitude for scaleX.
			particle.scaleY = particle.scaleX;
			particle.color = startColor;
			particle.colorStart = startColor;
			particle.colorProgress = 0;
			particle.alpha = 1;
			particle.elementHalfWidth = element.sourceSize.x * 0.5f;
			particle.elementHalfHeight = element.sourceSize.y * 0.5f;
			particle.uvTopLeft = element.uvTopLeft;
			particle.uvTopRight = element.uvTopRight;
			particle.uvBottomRight = element.uvBottomRight;
			particle.uvBottomLeft = element.uvBottomLeft;
			// Corners relative to the quad centre, before rotation and scale.
			particle.initialTopLeft = new Vector2(-particle.elementHalfWidth, particle.elementHalfHeight);
			particle.initialTopRight = new Vector2(particle.elementHalfWidth, particle.elementHalfHeight);
			particle.initialBottomRight = new Vector2(particle.elementHalfWidth, -particle.elementHalfHeight);
			particle.initialBottomLeft = new Vector2(-particle.elementHalfWidth, -particle.elementHalfHeight);
			particle.rotation = NMRandom.Range(0, 360);
			particle.rotationDeltaPerSecond = NMRandom.Range(-5, 5);
			// With no spin, the rotated corners are computed once here; otherwise Update
			// recomputes them every frame.
			if (particle.rotationDeltaPerSecond == 0) {
				particle.doesNeedRotationUpdates = false;
				if (particle.rotation == 0) {
					particle.resultTopLeftX = particle.initialTopLeft.x;
					particle.resultTopLeftY = particle.initialTopLeft.y;
					particle.resultTopRightX = particle.initialTopRight.x;
					particle.resultTopRightY = particle.initialTopRight.y;
					particle.resultBottomRightX = particle.initialBottomRight.x;
					particle.resultBottomRightY = particle.initialBottomRight.y;
					particle.resultBottomLeftX = particle.initialBottomLeft.x;
					particle.resultBottomLeftY = particle.initialBottomLeft.y;
				}
				else {
					// Rotates each corner in 2D: x' = x cos - y sin, y' = x sin + y cos.
					float sin = (float)System.Math.Sin(particle.rotation);
					float cos = (float)System.Math.Cos(particle.rotation);
					float rotX = particle.initialTopLeft.x;
					float rotY = particle.initialTopLeft.y;
					particle.resultTopLeftX = rotX * cos - rotY * sin;
					particle.resultTopLeftY = rotX * sin + rotY * cos;
					rotX = particle.initialTopRight.x;
					rotY = particle.initialTopRight.y;
					particle.resultTopRightX = rotX * cos - rotY * sin;
					particle.resultTopRightY = rotX * sin + rotY * cos;
					rotX = particle.initialBottomRight.x;
					rotY = particle.initialBottomRight.y;
					particle.resultBottomRightX = rotX * cos - rotY * sin;
					particle.resultBottomRightY = rotX * sin + rotY * cos;
					rotX = particle.initialBottomLeft.x;
					rotY = particle.initialBottomLeft.y;
					particle.resultBottomLeftX = rotX * cos - rotY * sin;
					particle.resultBottomLeftY = rotX * sin + rotY * cos;
				}
			}
			else {
				particle.doesNeedRotationUpdates = true;
			}
		}

		public void Reset() {
			for (int i = 0; i < _maxParticleCount; ++i) {
				var particle = _particles[i];
				// Dead particles went back onto the stack when they expired, so only live ones are
				// pushed here.
				if (particle.timeRemaining <= 0) continue;
				_availableParticles[_availableParticleCount] = particle;
				++_availableParticleCount;
				// Zero marks the slot dead, so PopulateRenderLayer hides it and Update skips it.
				particle.timeRemaining = 0;
			}
			_isMeshDirty = true;
		}

		public void Update(float time, float offsetY) {
			for (int i = 0; i < _maxParticleCount; ++i) {
				var particle = _particles[i];
				if (particle.timeRemaining <= 0) continue;
				// A particle whose remaining time runs out this frame goes back onto the free
				// stack instead of moving.
				if (particle.timeRemaining <= time) {
					_availableParticles[_availableParticleCount] = particle;
					++_availableParticleCount;
					particle.timeRemaining = 0;
				}
				else {
					particle.delay -= time;
					particle.timeRemaining -= time;
					if (particle.timeRemaining <= 1) {
						// Visible fading only starts at 0.2 s left; at 0.1 s the clamped input is
						// 0.5.
						particle.alpha = NMMath.EaseOutCubic(Mathf.Clamp01(particle.timeRemaining * 5));
					}
					particle.scaleOffset += 10 * time;
					// scaleX swings between -scaleY and +scaleY, which flips the quad horizontally
					// like a tumbling flake.
					particle.scaleX = Mathf.Cos(particle.scaleOffset) * particle.scaleY;
					// Movement and vertical acceleration start only after the random spawn delay
					// has run out.
					if (particle.delay <= 0) {
						particle.velocity.y += accelY;
						particle.waggle += 10 * time;
						particle.waggle = 0;
						particle.baseX += particle.velocity.x * time;
						particle.x = particle.baseX + Mathf.Sin(particle.waggle) * 4;
						particle.gameY += particle.velocity.y * time;
						// y is rebuilt from gameY every frame, so offsetY shifts all particles
						// without being stored in them.
						particle.y = particle.gameY + offsetY;
					}
					if (particle.doesNeedRotationUpdates) {
						particle.rotation += particle.rotationDeltaPerSecond * time;
						float sin = (float)System.Math.Sin(particle.rotation);
						float cos = (float)System.Math.Cos(particle.rotation);
						float rotX = particle.initialTopLeft.x;
						float rotY = particle.initialTopLeft.y;
						particle.resultTopLeftX = rotX * cos - rotY * sin;
						particle.resultTopLeftY = rotX * sin + rotY * cos;
						rotX = particle.initialTopRight.x;
						rotY = particle.initialTopRight.y;
						particle.resultTopRightX = rotX * cos - rotY * sin;
						particle.resultTopRightY = rotX * sin + rotY * cos;
						rotX = particle.initialBottomRight.x;
						rotY = particle.initialBottomRight.y;
						particle.resultBottomRightX = rotX * cos - rotY * sin;
						particle.resultBottomRightY = rotX * sin + rotY * cos;
						rotX = particle.initialBottomLeft.x;
						rotY = particle.initialBottomLeft.y;
						particle.resultBottomLeftX = rotX * cos - rotY * sin;
						particle.resultBottomLeftY = rotX * sin + rotY * cos;
					}
				}
			}
			// Set on every call, so each Update leads to a full mesh rewrite on the next Redraw.
			_isMeshDirty = true;
		}

		public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth) {
			// Read before UpdateDepthMatrixAlpha runs, so a matrix change present on entry still
			// forces the vertices to be rebuilt below.
			bool wasMatrixDirty = _isMatrixDirty;

			UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);

			if (shouldUpdateDepth) {
				UpdateFacets();
			}

			// Vertices are stored already transformed by the node's matrix, so any transform or
			// depth change makes them stale.
			if (wasMatrixDirty || shouldForceDirty || shouldUpdateDepth) {
				_isMeshDirty = true;
			}

			if (_isMeshDirty) {
				PopulateRenderLayer();
			}
		}

		public override void PopulateRenderLayer() {
			// Without a stage or an assigned facet range there are no vertex slots to write.
			if (!_isOnStage || _firstFacetIndex == -1) {
				return;
			}
			_isMeshDirty = false;
			Vector3[] meshVertices = _renderLayer.vertices;
			Vector2[] meshUVs = _renderLayer.uvs;
			Color[] meshColors = _renderLayer.colors;
			float concatA = _concatenatedMatrix.a;
			float concatB = _concatenatedMatrix.b;
			float concatC = _concatenatedMatrix.c;
			float concatD = _concatenatedMatrix.d;
			float concatTx = _concatenatedMatrix.tx;
			float concatTy = _concatenatedMatrix.ty;
			int vertexArrayIndex = _firstFacetIndex * 4;
			int vertexArrayIndex2 = vertexArrayIndex + 1;
			int vertexArrayIndex3 = vertexArrayIndex + 2;
			int vertexArrayIndex4 = vertexArrayIndex + 3;
			for (int i = 0; i < _maxParticleCount; ++i) {
				Snippet particle = _particles[i];
				// Dead or delayed particles have all four vertices collapsed onto one far-off
				// point, which gives a quad of zero area; their UVs and colours are left as they
				// were.
				if (particle.timeRemaining <= 0 || particle.delay > 0) {
					meshVertices[vertexArrayIndex] = new Vector3(50, 0, 1000000);
					meshVertices[vertexArrayIndex2] = new Vector3(50, 0, 1000000);
					meshVertices[vertexArrayIndex3] = new Vector3(50, 0, 1000000);
					meshVertices[vertexArrayIndex4] = new Vector3(50, 0, 1000000);
				}
				else {
					float scaleX = particle.scaleX;
					float scaleY = particle.scaleY;
					float px = particle.x + particle.resultTopLeftX * scaleX;
					float py = particle.y + particle.resultTopLeftY * scaleY;
					// Applies the concatenated affine matrix: x = a·px + c·py + tx, y = b·px +
					// d·py + ty.
					meshVertices[vertexArrayIndex] = new Vector3(px * concatA + py * concatC + concatTx, px * concatB + py * concatD + concatTy, _meshZ);
					px = particle.x + particle.resultTopRightX * scaleX;
					py = particle.y + particle.resultTopRightY * scaleY;
					meshVertices[vertexArrayIndex2] = new Vector3(px * concatA + py * concatC + concatTx, px * concatB + py * concatD + concatTy, _meshZ);
					px = particle.x + particle.resultBottomRightX * scaleX;
					py = particle.y + particle.resultBottomRightY * scaleY;
					meshVertices[vertexArrayIndex3] = new Vector3(px * concatA + py * concatC + concatTx, px * concatB + py * concatD + concatTy, _meshZ);
					px = particle.x + particle.resultBottomLeftX * scaleX;
					py = particle.y + particle.resultBottomLeftY * scaleY;
					meshVertices[vertexArrayIndex4] = new Vector3(px * concatA + py * concatC + concatTx, px * concatB + py * concatD + concatTy, _meshZ);
					meshUVs[vertexArrayIndex] = particle.uvTopLeft;
					meshUVs[vertexArrayIndex2] = particle.uvTopRight;
					meshUVs[vertexArrayIndex3] = particle.uvBottomRight;
					meshUVs[vertexArrayIndex4] = particle.uvBottomLeft;
					meshColors[vertexArrayIndex] = particle.color;
					meshColors[vertexArrayIndex2] = particle.color;
					meshColors[vertexArrayIndex3] = particle.color;
					meshColors[vertexArrayIndex4] = particle.color;
				}
				vertexArrayIndex += 4;
				vertexArrayIndex2 += 4;
				vertexArrayIndex3 += 4;
				vertexArrayIndex4 += 4;
			}
			_renderLayer.HandleVertsChange();
		}
	}
}
