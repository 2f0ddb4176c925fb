/*
 * A ScriptableObject asset that holds inspector-set parameters for building a physics stack and
 * generates that stack as a temporary scene hierarchy. GenerateStack creates `_root` and builds
 * rows of boxes through MakeBoxRow and MakeOneBox, or, when the height is zero or less, a
 * floor-only mini-game stack. It adds trash bags, dirt and an optional barrel and mine, and can
 * run the physics simulation. It then rebuilds each typed physic object from its settings through
 * UpdateObject and ReplacePhysicObject, passes the result to SavePrefab and destroys it. `_root`
 * and `levelstackWidth` are shared state: AddBarrel, AddMine and AddFlyingObject parent their
 * objects under `_root`, so they only work while GenerateStack is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.Physics {
  [CreateAssetMenu(fileName = "StackParameters", menuName = "Data/Terrain/Stacks/StackParameters", order = 0)]
  public class StackParameters : ScriptableObject {
    const string SORTING_LAYER_NAME = "Stack";
    /// <summary>
    /// Applied as Rigidbody2D drag to every body that AddPhysicComponents creates.
    /// </summary>
    private const float _dragCoef = 0.25f;

    #region inspector parameters

    [SerializeField] private GameObject _prefab;

    [SerializeField] private PhysicsMaterial2D _defaultPhysicMaterial;

    [SerializeField] PhysicObjectsSettings _settings;

    /// <summary>
    /// Number of box rows. Zero or less produces the mini-game stack, which has no rows.
    /// </summary>
    [SerializeField] private int _stackHeight;

    /// <summary>
    /// Box count of the first row. Later rows can only keep or shrink this width.
    /// </summary>
    [SerializeField] private int _stackWidth;

    /// <summary>
    /// Percentage read by MakeOneBox when it offsets a box sideways from the neighbour below it.
    /// </summary>
    [SerializeField] private float _stackStability;

    /// <summary>
    /// Percentage that scales the maximum bag and dirt counts. For example, 40 gives bag counts
    /// from Range(0, (int)(50*40/100)+1), which is 0..20 bags on the floor.
    /// </summary>
    [SerializeField] private float _trashFrequency;

    /// <summary>
    /// Upper bound of the random scale picked for each trash bag or dirt object.
    /// </summary>
    [SerializeField] private float _objectScale;

    /// <summary>
    /// When true, GenerateStack runs SimulateStack before the objects are rebuilt, so they are
    /// replaced at their settled positions.
    /// </summary>
    [SerializeField] private bool _autoSimulate;

    [SerializeField] private bool _hasBarrel;

    [SerializeField] private bool _hasMine;
		#endregion

		public bool IsDebug { get; set; }

    #region runtime calculated parameters

    //names
    const string RACCONSTACKNAME = "RacconStack";
    const string SPAWNPOS = "SpawnPos";
    const string PHYSICLAYERNAME = "PhysicsObject";
    /// <summary>
    /// Mines start on the PhysicsObject layer in AddMine and move to this layer only when
    /// UpdateObject rebuilds them.
    /// </summary>
    const string BOMBSLAYERNAME = "PhysicsBomb";

    //stack elements parameters
    const int MAXBAGS = 50;
    const int MAXDIRTS = 20;
    /// <summary>
    /// Dispersions are in pixels and are converted to world units through a sprite's pixelsPerUnit
    /// in AddFlyingObject.
    /// </summary>
    const int BAGDISPERTION = 100;
    const int FLOORDISPERTION = 400;
    /// <summary>
    /// Extra gap in world units between a barrel or mine and the object it is placed beside.
    /// </summary>
    const float FLOOROBJECTDELTA = 1.5f;

    //frequency states
    const int FREQUENCY_NONE = 0;
    const int FREQUENCY_VERYRARE = 1;
    const int FREQUENCY_RARE = 2;
    const int FREQUENCY_NORMAL = 5;
    const int FREQUENCY_FREQUENT = 8;

    /// <summary>
    /// Fixed steps run by a looping SimulateStack. With a fixedDeltaTime of 0.02 this simulates 20
    /// seconds.
    /// </summary>
    const int MAXPHYSICSIMULATION = 1000;

    //inner structure parameters - calculated in generation process and unsuffisant for editing
    int barrelFrequency;
    int mineFrequency;

    /// <summary>
    /// Width of the row being built. It is reset from _stackWidth at the start of each
    /// GenerateStack call and narrowed after each row.
    /// </summary>
    int levelstackWidth;
    #endregion

    /// <summary>
    /// Direction in which a new object is placed relative to its neighbour.
    /// </summary>
    enum nextBox {
      TOP,
      LEFT,
      RIGHT
    }

    /// <summary>
    /// Root of the hierarchy being generated. It is destroyed at the end of GenerateStack, so it
    /// refers to a destroyed object between calls.
    /// </summary>
    GameObject _root;
    //external calculated parameters

    public GameObject Prefab {
      get { return _prefab; }

      //editing prefab properties is not allowed
      set {
        // Every setter in this group logs and discards the value, so these parameters change only
        // through the serialized fields.
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }

    public PhysicsMaterial2D PhysicMaterial {
      get { return _defaultPhysicMaterial; }

      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }

    public int Height {
      get { return _stackHeight; }

      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }

    public int Width {
      get { return _stackWidth; }

      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }

    public float Stability {
      get { return _stackStability; }

      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }

    public float Trash {
      get { return _trashFrequency; }

      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }

    public float Scale {
      get { return _objectScale; }

      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }

    public bool SimulatePhysic {
      get { return _autoSimulate; }

      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }
    //will be a barrel at a bottom row
    public bool HasBarrel {
      get { return _hasBarrel; }

      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }
    //will be a mine at a botttom row
    public bool HasMine {
      get { return _hasMine; }

      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }

    public PhysicObjectsSettings Settings {
      get { return _settings; }
      set {
        JALNERIA.Log("can't change stack height in runtime mode");
        return;
      }
    }
		#region logick methods

		public void UpdateStack(string assetPath) {
		}

		/// <summary>
		/// Builds the stack under a new `_root` at the origin, saves it and destroys it. It needs
		/// `_settings` to be assigned, because every box, bag, dirt, barrel and mine is drawn from
		/// it.
		/// </summary>
		public void GenerateStack(string assetPath) {
      //root object with stack component
      _root = new GameObject();
			_root.name = RACCONSTACKNAME;
			_root.transform.position = Vector2.zero;
			_root.transform.rotation = Quaternion.identity;

			var stack_component = _root.AddComponent<StackConfig>();
      
			// Resetting here keeps the narrowing from an earlier call from carrying over into this
			// one.
			levelstackWidth = _stackWidth;

			if (_stackHeight > 0) {
				//creates level stack
				//only the last row calculation in level stack
				GameObject subRoot = new GameObject(SORTING_LAYER_NAME);
				subRoot.transform.parent = _root.transform;
				subRoot.transform.position = Vector2.zero;
				subRoot.transform.rotation = Quaternion.identity;

				// subRoot has no SpriteRenderer, so MakeBoxRow gives the first row no vertical
				// shift and places it at y 0.
				GameObject lastRowObject = subRoot;

				//create all rows
				for (int i = 0; i < _stackHeight; i++) {
					// The barrel and mine flags can only be true for the first row.
					lastRowObject = MakeBoxRow(levelstackWidth, subRoot.transform, lastRowObject, i == 0 && HasBarrel, i == 0 && HasMine);
					// MakeBoxRow returns a plain "Row" object with no SpriteRenderer, so this
					// branch runs for every row. It swaps lastRowObject for the model of the
					// tallest box, and the next row is stacked on that model's height. If no box
					// passes the single-child check, the row itself stays as lastRowObject and the
					// next row gets no shift.
					if (lastRowObject.GetComponent<SpriteRenderer>() == null) {
						//if row consists of boxes - finds the highest box (all boxes appear to have same height)
						float height = 0;
						var lastboxes = lastRowObject.transform.GetChildrens();
						foreach (var box in lastboxes) {
							var boxgo = box.gameObject;
							if (boxgo.transform.childCount != 1) {
								JALNERIA.Log("Unexpected stack structure");
								continue;
							}
							var model = boxgo.transform.GetChild(0).gameObject;

							if (model.GetComponent<SpriteRenderer>().sprite.rect.height > height) {
								height = model.GetComponent<SpriteRenderer>().sprite.rect.height;
								// Trash and dirt for this row are then scattered around this
								// tallest model's position.
								lastRowObject = model;
							}
						}
					}

					int trashbagCount;
					int dirtCount;
					// first row contains bags and dirt on the floor
					if (i == 0) {
						trashbagCount = UnityEngine.Random.Range(0, (int)(MAXBAGS * _trashFrequency / 100) + 1);
						dirtCount = UnityEngine.Random.Range(0, (int)(MAXDIRTS * _trashFrequency / 100) + 1);

						AddTrashBags(lastRowObject, trashbagCount, FLOORDISPERTION, true);
						AddDirt(lastRowObject, dirtCount, FLOORDISPERTION, true);

					}
					// last row contains one or none and dirt on the floor
					else if (i == _stackHeight - 1) {
						// Range(0, 2) on ints yields 0 or 1. A dispersion of 0 makes Range(0, 0)
						// return 0, so the bag and dirt sit at the model's x.
						AddTrashBags(lastRowObject, UnityEngine.Random.Range(0, 2), 0, false);
						AddDirt(lastRowObject, UnityEngine.Random.Range(0, 2), 0, false);
					}
					//middle rows
					else {
						// Counts fall with the row index. For example, a trash frequency of 40 at
						// row 2 gives 40/2 = 20, (int)(50*20/100) = 10, so 0..10 bags. Row 0 never
						// reaches this branch, so there is no division by zero.
						trashbagCount = UnityEngine.Random.Range(0, (int)(MAXBAGS * (_trashFrequency / i) / 100) + 1);

						dirtCount = UnityEngine.Random.Range(0, (int)(MAXDIRTS * (_trashFrequency / i) / 100) + 1);

						AddTrashBags(lastRowObject, trashbagCount, BAGDISPERTION, false);
						AddDirt(lastRowObject, dirtCount, BAGDISPERTION, false);
					}

					// The width is picked again from 1..current, so it never grows and never drops
					// below 1. For example, 5 becomes a value from 1 to 5, and once it reaches 1
					// it stays there.
					if (levelstackWidth > 1) {
						levelstackWidth = UnityEngine.Random.Range(1, levelstackWidth + 1);
					}
				}
				subRoot.transform.localPosition = Vector2.zero;
				subRoot.transform.localRotation = Quaternion.identity;
			}
			else {
				//crates mini-game stack
				int trashbagCount = UnityEngine.Random.Range(0, (int)(MAXBAGS * _trashFrequency / 100) + 1);
				int dirtCount = UnityEngine.Random.Range(0, (int)(MAXDIRTS * _trashFrequency / 100) + 1);

				AddTrashBags(_root, trashbagCount, FLOORDISPERTION, true);
				AddDirt(_root, dirtCount, FLOORDISPERTION, true);

				if (HasBarrel) {
					AddBarrel(_root, nextBox.LEFT);
				}
				if (HasMine) {
					AddMine(_root, nextBox.LEFT);
				}
			}

			// Simulating first lets boxes and trash settle. The replacement below then copies each
			// settled local position and scale but resets rotation to identity.
			if (_autoSimulate) {
				SimulateStack(true);
			}

			//initial physic object replacement
			var stackObjectsBehaviours = _root.GetComponentsInChildren<PhysicObjectBehaviour>();
			foreach (var pob in stackObjectsBehaviours) {
				// Objects of type UNDEFINED keep their generated form; every other one is rebuilt from
				// its settings entry.
				if(pob.settings.objectType != PhysicalObjectType.UNDEFINED)
					UpdateObject(pob);
			}

      // The hierarchy is removed from the scene right after SavePrefab returns.
      SavePrefab(_root, assetPath, true);

      DestroyImmediate(_root);
    }

    /// <summary>
    /// Draws random box settings and builds a "Box" wrapper whose only child is the prefab
    /// instance. The single-child checks in GenerateStack and here depend on that shape. The x
    /// taken from the neighbour's world position is applied as a local position in the row, and the
    /// two agree because rows sit at x 0 under roots at the origin.
    /// </summary>
    GameObject MakeOneBox(Transform parent, GameObject neighbour = null, nextBox shift = nextBox.TOP) {
      float x = 0f;//spawn at start position
      float y = 0f;//spawn at start position
      var newBox = _settings.GetABox();

      var box = new GameObject("Box");
      float shiftSize = 0;
      if (neighbour != null) {
        // The new box's width is read from its prefab, because no instance exists yet at this
        // point.
        var boxSize = newBox.objectPrefab.GetComponent<SpriteRenderer>();

        if (neighbour.transform.childCount != 1) {
          JALNERIA.Log("Unexpected stack structure");
        }
        else {
          var neighbourModel = neighbour.transform.GetChild(0).GetComponent<SpriteRenderer>();
          if (neighbourModel != null) {
            switch (shift) {
              case nextBox.TOP:
                // side is -1 or +1, picking a random side. Stability 80 shifts the box up to 0.2
                // units from its neighbour; stability 100 or more gives no offset.
                int side = UnityEngine.Random.Range(0, 2) * 2 - 1;
                x = neighbour.transform.position.x + UnityEngine.Random.Range(0f, 1 - Stability / 100) * side;
                y = 0;//spawn at start position
                break;
              case nextBox.LEFT:
                // Places the boxes edge to edge. For example, a new box 100 px wide and a
                // neighbour 200 px wide, both at 100 pixelsPerUnit, give 0.5 + 1.0 = 1.5. A
                // neighbour at x 2 then puts the left box at x 0.5.
                shiftSize = boxSize.sprite.rect.width / boxSize.sprite.pixelsPerUnit / 2 + neighbourModel.sprite.rect.width / neighbourModel.sprite.pixelsPerUnit / 2;
                x = neighbour.transform.position.x - shiftSize;
                y = 0;//spawn at start position
                break;
              case nextBox.RIGHT:
                shiftSize = boxSize.sprite.rect.width / boxSize.sprite.pixelsPerUnit / 2 + neighbourModel.sprite.rect.width / neighbourModel.sprite.pixelsPerUnit / 2;
                x = neighbour.transform.position.x + shiftSize;
                y = 0;//spawn at start position
                break;
            }
          }
        }
      }

      box.transform.rotation = Quaternion.identity;
			box.transform.parent = parent;
      box.transform.localPosition = new Vector2(x, y);

      var boxBehaviour = box.AddComponent<Box>();
      // The box keeps the settings returned by GetABox.
      boxBehaviour.settings = newBox;

			var prefab = GameObject.Instantiate<GameObject>(newBox.objectPrefab);
      prefab.transform.parent = box.transform;
      prefab.transform.localPosition = Vector2.zero;
      prefab.transform.localRotation = Quaternion.identity;

      // The box's settings decide canFall. When false, its body is kinematic.
      AddPhysicComponents(box, newBox.canFall, true, UnityEngine.LayerMask.NameToLayer(PHYSICLAYERNAME));

      return box;
    }

    /// <summary>
    /// Creates a row above lastRowObject, offset by that object's sprite height in world units. Box
    /// 0 sits at the start position, odd indices go right of the rightmost box and even indices go
    /// left of the leftmost. For example, width 4 gives the order center, right, left, right.
    /// </summary>
    GameObject MakeBoxRow(int width, Transform parent, GameObject lastRowObject, bool isBarrel = false, bool isMine = false) {
      var spriteRenderer = lastRowObject.GetComponent<SpriteRenderer>();
      float shift = 0;
      if (spriteRenderer != null) {
        shift = spriteRenderer.sprite.rect.height / spriteRenderer.sprite.pixelsPerUnit;
      }

      var row = new GameObject("Row");
      row.transform.parent = parent;
      // lastRowObject is the previous row's tallest model, which sits at that row's y. This row
      // therefore starts at the previous row's y plus that model's height, for example 0 + 128 px
      // / 100 = 1.28.
      row.transform.localPosition = new Vector2(0, lastRowObject.transform.position.y + shift);
      row.transform.rotation = Quaternion.identity;

      GameObject lastLeftObject = null;
      GameObject lastRightObject = null;

      for (int i = 0; i < width; i++) {
        //first object is straight upon the row only
        if (i == 0) {
          // The row itself is passed as the neighbour, so the first box is positioned relative to
          // the row.
          lastLeftObject = MakeOneBox(row.transform, row);
          lastRightObject = lastLeftObject;
          continue;
        }
        if (i%2 == 0) {
          lastLeftObject = MakeOneBox(row.transform, lastLeftObject, nextBox.LEFT);
          lastLeftObject.name = "Box-left-" + i;
          if (lastRightObject == null) {
            lastRightObject = lastLeftObject;
          }
        }
        else {
          lastRightObject = MakeOneBox(row.transform, lastRightObject, nextBox.RIGHT);
          lastRightObject.name = "Box-right-" + i;
          if (lastLeftObject == null) {
            lastLeftObject = lastRightObject;
          }
        }
			}

      //only one barrel at row
      if (isBarrel) {
        if (UnityEngine.Random.Range(0, 2)%2 == 0) {
          lastRightObject = AddBarrel(lastRightObject, nextBox.RIGHT);
        }
        else {
          lastLeftObject = AddBarrel(lastLeftObject, nextBox.LEFT);
        }
      }
      if (isMine) {
        if (UnityEngine.Random.Range(0, 2) % 2 == 0) {
          lastRightObject = AddMine(lastRightObject, nextBox.RIGHT);
        }
        else {
          lastLeftObject = AddMine(lastLeftObject, nextBox.LEFT);
        }
      }
      
      return row;
    }

    /// <summary>
    /// Builds a fresh object of component type T in the old object's place. It has the same parent,
    /// local position and scale, identity rotation, settings looked up again by type and index, and
    /// a new model. Then it destroys the old object. The old object must have a SpriteRenderer on
    /// itself or a child, because its sorting order is copied.
    /// </summary>
    void ReplacePhysicObject<T>(PhysicObjectBehaviour pob, string name, string layerName, bool isFlying) where T : PhysicObjectBehaviour {
      var go = pob.gameObject;
			// replace physic object with new one
			var root = new GameObject();
			root.name = name;
			root.transform.rotation = Quaternion.identity;
			root.transform.parent = go.transform.parent;
			root.transform.localPosition = go.transform.localPosition;
			root.transform.localScale = go.transform.localScale;

			var newPhysicObject = root.AddComponent<T>();
			newPhysicObject.settings = _settings.GetPhysicObjectDetails(pob.settings.objectType, pob.settings.objectIndex);

			//creates model fpr physical object
			var model = GameObject.Instantiate<GameObject>(newPhysicObject.settings.objectPrefab);

			model.transform.parent = root.transform;
			model.transform.localPosition = Vector2.zero;
			model.transform.localRotation = Quaternion.identity;
			model.transform.localScale = Vector2.one;

			//sets sorting layer
			model.GetComponent<SpriteRenderer>().sortingOrder = go.GetComponentInChildren<SpriteRenderer>().sortingOrder;
			model.GetComponent<SpriteRenderer>().sortingLayerName = SORTING_LAYER_NAME;

			model.SetActive(true);

			AddPhysicComponents(root, newPhysicObject.settings.canFall, true, UnityEngine.LayerMask.NameToLayer(layerName));

			DestroyImmediate(go);
		}
		
    /// <summary>
    /// An object is rebuilt only when the lookup returns the same type and index it already has.
    /// Otherwise it keeps its generated form, as does any type not listed in the switch.
    /// </summary>
    void UpdateObject(PhysicObjectBehaviour pob) {
      var gameobject = pob.gameObject;
      var settings =  _settings.GetPhysicObjectDetails(pob.settings.objectType, pob.settings.objectIndex);
      if (settings.objectType == pob.settings.objectType && settings.objectIndex == pob.settings.objectIndex) {
				switch (settings.objectType) {
          case PhysicalObjectType.BOX: 
            ReplacePhysicObject<Box>(pob, "Box", PHYSICLAYERNAME, false);
            break;
          case PhysicalObjectType.BARREL:
            ReplacePhysicObject<Barrel>(pob, "Barrel", PHYSICLAYERNAME, false);
						break;
          case PhysicalObjectType.BOX_EXPLOSIVE:
            ReplacePhysicObject<BoxExplosive>(pob, "BoxExplosive", PHYSICLAYERNAME, false);
            break;
          case PhysicalObjectType.MINE:
            ReplacePhysicObject<Mine>(pob, "Mine", BOMBSLAYERNAME, false);
						break;
          case PhysicalObjectType.TRASHBAG:
            ReplacePhysicObject<FlyingObject>(pob, "TrashBag", PHYSICLAYERNAME, true);
            break;
          case PhysicalObjectType.DIRT:
           ReplacePhysicObject<Dirt>(pob, "Dirt", PHYSICLAYERNAME, true);
						break;
        }
      }
    }

    /// <summary>
    /// Returns a local position beside the given object, with y always 0. For a TOP shift, or when
    /// no sprite is found, it returns (0, 0). For example, a box at x 1 that is 100 px wide and a
    /// barrel 80 px wide, both at 100 pixelsPerUnit, place the barrel right at 1 + 0.4 + 0.5 + 1.5
    /// = 3.4.
    /// </summary>
    Vector2 GetPositionForNewObject(GameObject box, nextBox shift, PhysicObject baseObject) {
      float x = 0f;
      float y = 0f;
      float shiftSize = 0;

      // A box, barrel or mine root has its sprite on its model child, so it uses the model's
      // sprite; any other object is looked up itself.
      var boxSize = box.GetComponent<PhysicObjectBehaviour>() != null ? box.transform.GetComponentInChildren<SpriteRenderer>() : box.transform.GetComponent<SpriteRenderer>();
      var objectSize = baseObject.objectPrefab.GetComponent<SpriteRenderer>();

      if (boxSize != null) {
        switch (shift) {
          case nextBox.LEFT:
            shiftSize = objectSize.sprite.rect.width / objectSize.sprite.pixelsPerUnit / 2 + boxSize.sprite.rect.width / boxSize.sprite.pixelsPerUnit / 2;
            x = box.transform.position.x - shiftSize - FLOOROBJECTDELTA;
            y = 0;//spawn at start position
            break;
          case nextBox.RIGHT:
            shiftSize = objectSize.sprite.rect.width / objectSize.sprite.pixelsPerUnit / 2 + boxSize.sprite.rect.width / boxSize.sprite.pixelsPerUnit / 2;
            x = box.transform.position.x + shiftSize + FLOOROBJECTDELTA;
            y = 0;//spawn at start position
            break;
        }
      }
      return new Vector2(x, y);
    }

    /// <summary>
    /// Returns null when the settings have no barrel to give. Otherwise the barrel is parented to
    /// `_root` rather than to a row, and it can always fall.
    /// </summary>
    GameObject AddBarrel(GameObject box, nextBox shift = nextBox.LEFT) {
      var barrelSettings = _settings.GetABarrel();
      if (barrelSettings == null) {
        return null;
      }

      var newBarel = new GameObject("Barrel");
      var barelBehaviour = newBarel.AddComponent<Barrel>();
      barelBehaviour.settings = barrelSettings;

			newBarel.transform.parent = _root.transform;
			newBarel.transform.localPosition = GetPositionForNewObject(box, shift, barelBehaviour.settings);
			newBarel.transform.localRotation = Quaternion.identity;

			var model = GameObject.Instantiate<GameObject>(barrelSettings.objectPrefab);
      model.transform.parent = newBarel.transform;
      model.transform.localPosition = Vector2.zero;
      model.transform.localRotation = Quaternion.identity;

      AddPhysicComponents(newBarel, true, true, UnityEngine.LayerMask.NameToLayer(PHYSICLAYERNAME));
      return newBarel;
    }

    /// <summary>
    /// Same as AddBarrel but with mine settings. The mine starts on the PhysicsObject layer.
    /// </summary>
    GameObject AddMine(GameObject box, nextBox shift = nextBox.LEFT) {
      var mineSettings = _settings.GetAMine();
      if (mineSettings == null) {
        return null;
      }

      var newMine = new GameObject("Mine");
      var mineBehaviour = newMine.AddComponent<Mine>();
      mineBehaviour.settings = mineSettings;

			newMine.transform.parent = _root.transform;
			newMine.transform.localPosition = GetPositionForNewObject(box, shift, mineBehaviour.settings);
			newMine.transform.localRotation = Quaternion.identity;

			var model = GameObject.Instantiate<GameObject>(mineSettings.objectPrefab);
      model.transform.parent = newMine.transform;
      model.transform.localPosition = Vector2.zero;
      model.transform.localRotation = Quaternion.identity;

      AddPhysicComponents(newMine, true, true, UnityEngine.LayerMask.NameToLayer(PHYSICLAYERNAME));
      return newMine;
    }

    void AddTrashBags(GameObject box, int numbags, int dispertion, bool isOnFloor = false) {
      // Range(0, 8) yields 0..7, so bags are added on 7 of 8 calls. The count still decides how
      // many.
      if (UnityEngine.Random.Range(0, FREQUENCY_FREQUENT) > 0)
        AddFlyingObject(PhysicalObjectType.TRASHBAG, "TrashBag", box, numbags, dispertion, UnityEngine.LayerMask.NameToLayer(PHYSICLAYERNAME), isOnFloor);
    }

    void AddDirt(GameObject box, int numdirts, int dispertion, bool isOnFloor = false) {
      // Range(0, 5) yields 0..4, so dirt is added on 4 of 5 calls.
      if (UnityEngine.Random.Range(0, FREQUENCY_NORMAL) > 0)
        AddFlyingObject(PhysicalObjectType.DIRT, "Dirt", box, numdirts, dispertion, UnityEngine.LayerMask.NameToLayer(PHYSICLAYERNAME), isOnFloor);
    }

		/// <summary>
		/// Creates numobject bags or dirt objects scattered left or right of the neighbour and
		/// returns them. With a count of 0 it returns an empty list. For any other type it returns
		/// null on the first iteration, before creating anything.
		/// </summary>
		System.Collections.Generic.List<GameObject> AddFlyingObject(PhysicalObjectType type, string objectName, GameObject neighbour, int numobject, int dispertion, int layer, bool canFall = false) {
			var components = new List<GameObject>();
      for (int i = 0; i < numobject; i++) {
        PhysicObject newbonus;

				if (type == PhysicalObjectType.TRASHBAG) {
          newbonus = _settings.GetATrashBag();
        } else if (type == PhysicalObjectType.DIRT) {
          newbonus = _settings.GetADirtItem();
        }
        else {
          JALNERIA.Log("Trying to add flying object ogf wrong type");
          return null;
        }

				int side = UnityEngine.Random.Range(0, 2) * 2 - 1;
				var pos = (Vector2)neighbour.transform.position;
				// Dispersion is in pixels and is converted to world units by the neighbour's
				// pixelsPerUnit, or the new object's when the neighbour has no SpriteRenderer.
				var neighbourRenderer = neighbour.GetComponent<SpriteRenderer>();
				var size = neighbourRenderer != null ? neighbourRenderer.sprite : newbonus.objectPrefab.GetComponent<SpriteRenderer>().sprite;
				// Range(0, dispertion) on ints never reaches dispertion itself. For example, 400
				// px at 100 pixelsPerUnit gives an offset of up to 3.99 units.
				float _x = pos.x + side * (UnityEngine.Random.Range(0, dispertion) / size.pixelsPerUnit);
        float _y = pos.y;
      
				var bonus = new GameObject(objectName);
				components.Add(bonus);
        // The object is first placed under the neighbour and then reparented to `_root` further
        // down, so the finished object does not move with the neighbour.
        bonus.transform.parent = neighbour.transform;
        bonus.layer = layer;

        //randomize angle
        bonus.transform.position = new Vector2(_x, _y);
        bonus.transform.rotation = Quaternion.identity;

        float angel = UnityEngine.Random.Range(1f, 360f);
        bonus.transform.localRotation = Quaternion.FromToRotation(Vector3.zero, new Vector3(0, 0, angel));

        //randomize scale of bonus
        float scale = UnityEngine.Random.Range(1f, _objectScale);
        bonus.transform.localScale = new Vector2(scale, scale);
        side = UnityEngine.Random.Range(0, 2) * 2 - 1;
				bonus.transform.localScale = new Vector2(side, 1);

        var mesh = GameObject.Instantiate<GameObject>(newbonus.objectPrefab);
        mesh.layer = layer;
        mesh.transform.parent = bonus.transform;
        mesh.transform.localPosition = Vector2.zero;
        mesh.transform.localRotation = Quaternion.identity;

        if (type == PhysicalObjectType.TRASHBAG) {
          var tb = bonus.AddComponent<FlyingObject>();
          tb.settings = newbonus;

        }
        else if (type == PhysicalObjectType.DIRT) {
          var ob = bonus.AddComponent<Dirt>();
          ob.settings = newbonus;
        }

        bonus.transform.parent = _root.transform;
        AddPhysicComponents(bonus, true, true, layer);
      }
			return components;
    }

    /// <summary>
    /// Sets the layer and adds a Rigidbody2D with drag and continuous collision detection. canFall
    /// false makes the body kinematic. All callers here pass canRoll true, so rotation is not
    /// frozen.
    /// </summary>
    void AddPhysicComponents(GameObject baseObject, bool canFall, bool canRoll, int layer) {
      //chage layer to physics or bombs
      baseObject.layer = layer;

      var body = baseObject.AddComponent<Rigidbody2D>();
      body.drag = _dragCoef;
      body.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
      if (!canFall) {
        body.isKinematic = true;
      }
      if (!canRoll) {
        body.freezeRotation = true;
      }
    }

    /// <summary>
    /// Uses the object's own collider bounds when they have width. Otherwise it starts from a
    /// zero-size box at the object's position and grows it over the colliders of every child, so
    /// that position is always included.
    /// </summary>
    Bounds getBounds(GameObject stackobject) {
      Bounds bounds = getColliderBounds(stackobject);

      if (bounds.extents.x == 0) {
        bounds = new Bounds(stackobject.transform.position, Vector3.zero);
        foreach (Transform child in stackobject.transform) {
          foreach (var collider in child.GetComponentsInChildren<Collider2D>()) {
            if (collider) {
              bounds.Encapsulate(collider.bounds);
            }
            else {
              bounds.Encapsulate(getBounds(child.gameObject));
            }
          }
        }
      }
      return bounds;
    }

    Bounds getColliderBounds(GameObject stackobject) {
      Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
      Collider2D childCollider = stackobject.GetComponent<Collider2D>();
      if (childCollider != null) {
        // When there is no collider, zero-size bounds at the origin are returned, and getBounds
        // treats a zero x extent as having no collider.
        return childCollider.bounds;
      }
      return bounds;
    }

    void SavePrefab(GameObject goStack, string assetPath, bool askUser = true) {
    }

    bool CreateNew(UnityEngine.GameObject obj, string assetPath) {

      return false;
    }
    #endregion

    /// <summary>
    /// Physics2D.Simulate steps every body in the active 2D physics scene, not only this stack.
    /// Automatic stepping is switched off so these manual steps are the only ones taken.
    /// </summary>
    public void SimulateStack(bool loopSimulation = true) {
      Physics2D.autoSimulation = false;
			if (loopSimulation) {
				for (int i = 0; i < MAXPHYSICSIMULATION; i++) {
					Physics2D.Simulate(Time.fixedDeltaTime);
				}
			}
			else {
				Physics2D.Simulate(Time.fixedDeltaTime);
			}
			// Auto simulation is set back to true whatever its value was before the call.
			Physics2D.autoSimulation = true;
		}
	}
}
