/*
 * Builds and animates a 2D water strip sized from the BoxCollider2D: a mesh of three vertex rows,
 * the surface, a middle row offset half a column and the bottom, whose surface heights come from
 * scrolling Perlin noise plus a per-column spring offset. Tentacle colliders entering the trigger
 * mark themselves in water and make their goo recheck; near the surface they also start a timed
 * animator that sends two splash waves outward. Splash pushes column velocities and turns on the
 * spring simulation, which FixedUpdate runs until the columns settle. Update rewrites only the
 * columns near the camera view each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SFWater : MonoBehaviour
{
	public Material WaterMaterial;

	private MeshFilter _meshFilter;
	private MeshRenderer _meshRenderer;
    private float _perturbeTime = 0;
    private Vector3[] _verts;
    private Vector2[] _uvs;

    /// <summary>
    /// Per-column spring velocity and offset, one entry per surface point, created by CreateMesh.
    /// </summary>
    private float[] _particleVel;
	private float[] _particlePos;
	/// <summary>
	/// Horizontal spacing between columns in local units.
	/// </summary>
	private float _step = 0;
	private float _lastPerturbeTime = 0;
	/// <summary>
	/// Set by Splash and cleared by UpdateWaterPhysics once every column velocity is 0.01 or less
	/// in size.
	/// </summary>
	private bool _simulatePhysics = false;

	public ParticleSystem SplashEffect;
	public ParticleSystem SurfaceSplashEffect;

	public float PointDensity = 2.0f;
	public float UScale = 1.0f;
    public float WaveScale = 0.8f;
    public float SpringScale = 0.3f;

    public int NumIterations = 5;
	public float Spread = 0.5f;
    public float InitialVel = -20;
    public float SpringTension = 6;
    public float SpringDamping = 3.0f;

	private int _numPoints = 30;
	private float _width = 10.0f;
	private float _height = 10.0f;
	/// <summary>
	/// Local x of the last splash entry, read by the splash animator closure.
	/// </summary>
	private float _perturbeX = -10; 
    public float MidHeight = 1;
    public float MidV = 0.9f;

	public string SortingLayerName = "overlay";
	public int SortingOrder = 10;

	/// <summary>
	/// Half-width of the area one Splash call affects, in local units.
	/// </summary>
	public float window = 3.5f;

	public bool CreateMeshRenderer = true;

	void Start ()
    {
        CreateWater();
	}
	
	void FixedUpdate ()
    {
        if (_simulatePhysics)
            UpdateWaterPhysics();
    }

    void Update()
    {
        // The mesh is refreshed every frame because the noise term changes with time even when no
        // physics runs.
        if (_meshFilter != null && _meshFilter.sharedMesh != null)
            UpdateMeshVertices(_meshFilter.sharedMesh, false);
    }

    public void CreateWater()
    {
		// Clearing the cached arrays makes UpdateMeshVertices allocate them again for the new
		// column count.
		_verts = null;
		_uvs = null;
		
		BoxCollider2D b = GetComponent<BoxCollider2D>();
        Bounds bounds = b.bounds;

        _width = bounds.size.x;
        _height = bounds.size.y;

        // A 20-wide collider with PointDensity 2 gives 10 columns spaced 20 / 9 ≈ 2.22 apart, so
        // the first and last columns sit on the two ends.
        _numPoints = (int)(_width / PointDensity);
        _step = _width / (_numPoints - 1);

        _meshRenderer = GetComponent<MeshRenderer>();
        if (_meshRenderer == null)
        {
            _meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        _meshFilter = GetComponent<MeshFilter>();
        if (_meshFilter == null)
        {
            _meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        if (_meshFilter.sharedMesh != null)
        {
            // The old mesh is destroyed before the new one is assigned, so repeated calls do not
            // keep old meshes alive.
            Destroy(_meshFilter.sharedMesh);
        }

        _meshFilter.sharedMesh = CreateMesh();

        _meshRenderer.material = WaterMaterial;

        _meshRenderer.sortingLayerName = SortingLayerName;
        _meshRenderer.sortingOrder = SortingOrder;

        // The renderer is always set up; CreateMeshRenderer only decides whether it draws.
        _meshRenderer.enabled = this.CreateMeshRenderer;
    }

	private Mesh CreateMesh()
    {
		Mesh mesh = new Mesh();

		// Build vertices.
		
		mesh.vertices = new Vector3[_numPoints * 2];
		mesh.uv = new Vector2[_numPoints * 2];

		_particleVel = new float[_numPoints];
		_particlePos = new float[_numPoints];

        // Without a main camera no mesh is built and the filter gets null, which Update then
        // skips.
        if (Camera.main == null)
            return null;

        // force fills every column, not only the visible ones, before the triangles index them.
        UpdateMeshVertices(mesh, true);

        mesh.subMeshCount = 1;

        List<int> trianglList = new List<int>();
        // For each gap between columns i and i+1, two triangles join the surface row to the middle
        // row and two join the middle row to the bottom row, 12 indices per gap.
        for (int i = 0; i < _numPoints-1; i++)
        {
			// first square 1
			trianglList.Add(i);
			trianglList.Add(i+1);
			trianglList.Add(i+1 + _numPoints);
			
			// first square 2
			trianglList.Add(i + 1 + _numPoints);
			trianglList.Add(i + _numPoints);
			trianglList.Add(i	);
			
			// mid square 1
			trianglList.Add(i + _numPoints);
			trianglList.Add(i + 1 + _numPoints);
			trianglList.Add(i+1 + _numPoints*2);
			
			// mid square 2
			trianglList.Add(i+1 + _numPoints*2);
			trianglList.Add(i + _numPoints*2);
			trianglList.Add(i + _numPoints);
        }

        mesh.SetTriangles(trianglList.ToArray(), 0);

		mesh.MarkDynamic();
		mesh.RecalculateBounds();

        return mesh;
    }

    void UpdateWaterPhysics()
    {
		// Each iteration spreads height differences to neighbours: a column higher than a
		// neighbour by h gives that neighbour Spread * h of velocity and, once all deltas are
		// found, the same amount of height.
		float[] leftDeltas = new float[_numPoints];
		float[] rightDeltas = new float[_numPoints];
		
		for (int j = 0; j < NumIterations; j++)
        {
			for (int i = 0; i < _numPoints; i++)
            {
				if (i > 0)
                {
					leftDeltas[i] = Spread * (_particlePos[i] - _particlePos[i-1]);
					_particleVel[i-1] += leftDeltas[i];
				}
				if (i < _numPoints -1)
                {
					rightDeltas[i] = Spread * (_particlePos[i] - _particlePos[i+1]);
					_particleVel[i+1] += rightDeltas[i];
				}  
			}
			
			for (int i = 0; i < _numPoints; i++)
            {
				if (i > 0)
					_particlePos[i-1] += leftDeltas[i];
				if (i < _numPoints -1)
					_particlePos[i+1] += rightDeltas[i];
			}	
		 
		}

        _simulatePhysics = false;
		// Integrates each column as a damped spring toward 0 with the fixed time step, and keeps
		// the simulation on while any velocity stays above 0.01 in size.
		for(int i = 0; i < _numPoints; i++)
        {
			float force = -SpringTension * _particlePos[i];
			_particlePos[i] += _particleVel[i] * Time.fixedDeltaTime;
			_particleVel[i] += force * Time.fixedDeltaTime;
			_particleVel[i] *= 1.0f - SpringDamping * Time.fixedDeltaTime;

            if (Mathf.Abs(_particleVel[i]) > 0.01f)
                _simulatePhysics = true;
		}

		if (!_simulatePhysics)
        {
			SFDebug.Log("finished simulating physics");
		}
	}

    void UpdateMeshVertices(Mesh mesh, bool force)
    {
        if (Camera.main == null)
            return;

        float d = (this.transform.position.z - Camera.main.transform.position.z);

        // Viewport x from -1 to 1 spans one screen width left of the view through its right edge,
        // at the water's depth from the camera.
        Vector3 left = Camera.main.ViewportToWorldPoint(new Vector3(-1.0f, 0.0f, d));
        Vector3 right = Camera.main.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, d));

        if (_verts == null)
			this._verts = new Vector3[_numPoints*3];

        if (_uvs == null)
			this._uvs = new Vector2[_numPoints*3];
			
		// Column range covering that span, clamped to the mesh; force overrides it with all
		// columns.
		int ni = (int)((left.x - this.transform.position.x) / _step);
		int na = (int)((right.x - this.transform.position.x) / _step) + 1;

		ni = Mathf.Clamp(ni, 0, _numPoints);
		na = Mathf.Clamp(na, 0, _numPoints);

        if (force)
        {
			ni = 0;
			na = _numPoints;
		}

        for (int i = ni; i < na; i++)
        {
			float localX = i * _step;

			// Surface height is slowly scrolling Perlin noise times WaveScale plus the spring
			// offset times SpringScale.
			float yLoc = Mathf.PerlinNoise(localX/1.5f - Time.time/1.25f, 1.5f + Time.time/1.5f) * WaveScale + _particlePos[i] * SpringScale;
		
			_verts[i] = new Vector3(localX, yLoc, 0.0f);
			_uvs[i] = new Vector2(localX * UScale, 0);
			
			// The middle row sits half a column to the right at 5 times the surface height,
			// clamped to -MidHeight..1.5*MidHeight and lowered by 2*MidHeight; MidHeight 1 and
			// surface 0.1 give -2 + 0.5 = -1.5.
			_verts[i + _numPoints] = new Vector3(localX + _step / 2.0f, -MidHeight * 2.0f + Mathf.Clamp(yLoc * 5.0f, -MidHeight, MidHeight*1.5f), 0.0f);
			_uvs[i + _numPoints] = new Vector2(localX * UScale + 0.5f, MidV);
			
			// The bottom row is flat, one collider height below the origin.
			_verts[i + _numPoints*2] = new Vector3(localX, -_height, 0.0f);
			_uvs[i + _numPoints*2] = new Vector2(localX * UScale, 1);
		}
		
        mesh.vertices = _verts;
        mesh.uv = _uvs; 
    }

    void Splash(float pos, float amount)
    {
        float lp = pos - window;
        float rp = pos + window;
        // Covers columns from (pos - window) / step up to but not including (pos + window) / step,
        // skipping those outside the mesh.
        int l = (int)(lp / _step);
        int r = (int)(rp / _step);
        for(int i=l;i<r;i++)
        {
			if (i < 0 || i >= _numPoints)
				continue;

            float x = i * _step;

            // d runs from -0.5 at the centre to 0.5 at the window edge, so the centre column is
            // pushed against amount, the edges with it, and columns half a window away get
            // nothing.
            float d = Mathf.Abs(x - pos) / window - 0.5f;
            _particleVel[i] += amount * d * Time.deltaTime * 150;
        }

		_simulatePhysics = true;
    }
	
	public void OnTriggerEnter2D(Collider2D collider) 
	{ 
        SFTentacle tentacle = collider.gameObject.GetComponent<SFTentacle>();
		if (tentacle != null)
		{
			if (tentacle.InWater)
				return; //avoid entering twice
			
			tentacle.InWater = true;

			SFGoo goo = collider.GetComponentInParent<SFGoo>();
            goo.CheckIfInWater();
			
			if(SurfaceSplashEffect != null)
            {
                SurfaceSplashEffect.transform.position = new Vector3(tentacle.transform.position.x, this.transform.position.y, 0);
				SurfaceSplashEffect.Emit(1);
			}

			float dist = Mathf.Abs(collider.gameObject.transform.position.y - this.transform.position.y);

            // Only a tentacle within 0.2 of the water's y position makes waves.
            if (dist < 0.2f)
            {
                float avgVel = goo.GetAverageVelocity().y;
                // The splash effect plays at most once every 0.8 seconds and only for a fast fall,
                // average y velocity below -10; at -20 it uses start speed 10 and emits 25
                // particles.
                if (Time.time - _lastPerturbeTime > 0.8f && avgVel < -10.0f)
                {
                    if (SplashEffect != null)
                    {
                        SplashEffect.transform.position = new Vector3(collider.transform.position.x, collider.transform.position.y, 0.0f);
                        SplashEffect.startSpeed = 5.0f - avgVel / 4.0f;
                        SplashEffect.Emit(Mathf.RoundToInt(5.0f - avgVel));
                    }
                    _lastPerturbeTime = Time.time;
                }

                _perturbeX = collider.gameObject.transform.position.x - this.transform.position.x;

				// Over 1.2 seconds two splash points move 15 units left and right of the entry
				// point while their strength, -InitialVel * avgVel, fades by 1 - val to zero.
				SFTimerManager.GetInstance().AddAnimator(0.0f, 1.0f, 1.2f, (float val) => 
					{
						Splash(_perturbeX - 15.0f * val, -InitialVel * avgVel * (1.0f - val));
						Splash(_perturbeX + 15.0f * val, -InitialVel * avgVel * (1.0f - val));
					}, false, 0.0f, "default", false, null);
            }
        }
	}
	
	public void OnTriggerStay2D(Collider2D collider)
	{
		// Staying in the trigger reruns the enter logic, which returns early while the tentacle is
		// still marked in water.
		OnTriggerEnter2D(collider);
	}

	public void OnTriggerExit2D(Collider2D collider)
	{
		SFTentacle tentacle = collider.gameObject.GetComponent<SFTentacle>();
		if (tentacle != null)
		{
			// Clearing the flag lets the next entry of this tentacle splash again.
			tentacle.InWater = false;
			SFGoo goo = collider.GetComponentInParent<SFGoo>();
            goo.CheckIfInWater();
		}
	}
}
