/*
 * Culls enemies and collectibles by putting them, deactivated, into a 15-unit grid that spans the
 * bounds of every renderer found at Start. Each Update widens the camera view by half its size on
 * every side. Objects inside that rect, in overlapping cells, are activated and moved to an active
 * list. Active objects that stay outside the rect for more than 3 seconds go back into the grid.
 * Enemies flagged UseOldCullingSystem skip the grid and instead get CheckCamera called every
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One culled object. OutsideTimeStamp is -1 while the object is in view, and otherwise holds the
/// time it left.
/// </summary>
class SFOptimizedObject
{
	public GameObject OptimizedObject;
	public float OutsideTimeStamp = -1f;
	public SFEnemy Enemy;
}

public class SFOptimizer : MonoBehaviour
{
	private const float GridSize = 15f;
	
	private int _width;
	private int _height;
	private Bounds _sceneBounds;
	private List<SFOptimizedObject> _activeObjects = new List<SFOptimizedObject>();
    private List<List<SFOptimizedObject>> _grid = new List<List<SFOptimizedObject>>();
    private List<SFEnemy> _oldSystemObjects = new List<SFEnemy>();

	// Use this for initialization
	void Start ()
	{
		// build static grid
		Renderer[] renders = GameObject.FindObjectsOfType<Renderer>();
		bool first = true;
		foreach (Renderer render in renders)
		{
            if (first)
				_sceneBounds = render.bounds;
			else
				_sceneBounds.Encapsulate(render.bounds);

			first = false;
		}

		// scene width in cells
		_width = (int)(_sceneBounds.size.x / GridSize) + 1;
		_height = (int)(_sceneBounds.size.y / GridSize) + 1;
		
		for (int i = 0; i < _width * _height; i++)
		{
			_grid.Add(null);
		}

		// push objects into cells
        SFEnemy[] enemies = SFEnemy.FindObjectsOfType<SFEnemy>();
        foreach(SFEnemy enemy in enemies)
		{
            if (enemy.UseOldCullingSystem)
            {
                _oldSystemObjects.Add(enemy);
                continue;
            }
            AddToGrid(CreateOptimizedObject(enemy.gameObject));
		}

        SFCollectible[] collectibles = SFCollectible.FindObjectsOfType<SFCollectible>();
        foreach(SFCollectible collectible in collectibles)
        {
            AddToGrid(CreateOptimizedObject(collectible.gameObject));
        }
	}

	// Adds certain optimized object to the cell
	private bool AddToGrid(SFOptimizedObject optimizedObject)
	{
		int cellIndex = GetCellIndex(optimizedObject.OptimizedObject.transform.position);

		// Objects outside the scene bounds are not stored and are left active and untracked.
		if (cellIndex == -1) return false;

		if(_grid[cellIndex] == null) _grid[cellIndex] = new List<SFOptimizedObject>();
		_grid[cellIndex].Add(optimizedObject);
		optimizedObject.OptimizedObject.SetActive(false);

		return true;
    }

    private SFOptimizedObject CreateOptimizedObject(GameObject go)
    {
        SFOptimizedObject optimizedObject = new SFOptimizedObject
        {
            OptimizedObject = go,
            OutsideTimeStamp = -1f,
            Enemy = go.GetComponent<SFEnemy>()
        };

        return optimizedObject;
    }
	
	// Gets the id of the cell for the given position
	private int GetCellIndex(Vector2 pos)
	{
		// Cells are measured from the bounds' min corner. With min (-10, 0), the point (25, 20)
		// maps to x 2 and y 1, giving index 1 * _width + 2.
		Vector2 p = pos - (Vector2)_sceneBounds.min;
		
		int x = (int)(p.x / GridSize);
		if (x < 0 || x >= _width) return -1;
		
		int y = (int)(p.y / GridSize);
		if (y < 0 || y >= _height) return -1;
		
		return y * _width + x;
	}
	
	// Update is called once per frame
	void Update()
	{
        foreach (SFEnemy enemy in _oldSystemObjects)
        {	
            if (enemy != null && enemy.gameObject != null)
            {
                enemy.CheckCamera();
            }
        }

		// Calculates the rectanlge of the camera view and expandes it a bit
		Vector3 bl = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, -Camera.main.transform.position.z));
		Vector3 tr = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, -Camera.main.transform.position.z));

		// Adding half the view size on each side doubles the rect, so a 20 by 12 view becomes 40
		// by 24 around the same centre.
		Vector3 dif = (tr - bl) * 0.5f;

		bl = bl - dif;
		tr = tr + dif;

		// Enables all objects in the cells inside that rect and removes them from the grid
		int oax = (int)((bl.x - _sceneBounds.min.x) / GridSize);
		int oay = (int)((bl.y - _sceneBounds.min.y) / GridSize);
		int obx = (int)((tr.x - _sceneBounds.min.x) / GridSize);
		int oby = (int)((tr.y - _sceneBounds.min.y) / GridSize);
		for (int y = oay; y <= oby; y++)
		{
			if (y < 0 || y >= _height) continue;

			for (int x = oax; x <= obx; x++)
			{
				if (x < 0 || x >= _width) continue;

				List<SFOptimizedObject> cell = _grid[y * _width + x];
				if (cell == null) continue;

                // i advances only when an entry stays, because RemoveAt shifts the next entry into
                // slot i.
                for (int i = 0; i < cell.Count; )
				{	
					SFOptimizedObject obj = cell[i];
					// Destroyed objects and dead enemies stay in their cell untouched.
					if (obj.OptimizedObject == null || (obj.Enemy != null && obj.Enemy.dead))
					{
						i++; continue;
					}

                    Vector3 pos = obj.OptimizedObject.transform.position;
					
					bool inside = pos.x > bl.x && pos.x < tr.x && pos.y > bl.y && pos.y < tr.y;
					
					if (inside)
					{
						obj.OptimizedObject.SetActive(true);
						cell.RemoveAt(i);
						_activeObjects.Add(obj);
					}
					else i++;
				}
			}
		}

		// Loops all previously enabled object and disables 
		// all of them that are outside the new rect for about 3 seconds
		int j = 0;
		while (j < _activeObjects.Count)
		{	
			SFOptimizedObject optObj = _activeObjects[j];
			// Destroyed objects stay in the active list and are skipped.
			if (optObj.OptimizedObject == null) 
			{
				j++; continue;
			}

            Vector3 pos = optObj.OptimizedObject.transform.position;
			
			bool inside = pos.x > bl.x && pos.x < tr.x && pos.y > bl.y && pos.y < tr.y;

			if (!inside)
			{
				// The timestamp is set only on the first frame outside, and coming back into view
				// clears it, so the 3-second count starts over.
				if (optObj.OutsideTimeStamp == -1f) optObj.OutsideTimeStamp = Time.time;
			}
			else
			{
				optObj.OutsideTimeStamp = -1f;
			}

            // An object that left at t 10 is re-culled on the first frame after t 13. It is filed
            // under the cell of its current position, which can differ from the cell it came from.
            if (optObj.OutsideTimeStamp >= 0f && Time.time - optObj.OutsideTimeStamp > 3f)
            {
                _activeObjects.RemoveAt(j);
                AddToGrid(optObj);
                optObj.OutsideTimeStamp = -1f;
            }
            else
            {
                j++;
            }
		}
	}
}
