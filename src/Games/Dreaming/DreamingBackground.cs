/*
 * Scrolls a background sprite horizontally and holds the item objects placed on it as its
 * children. Each frame, Update either turns mouse drags into a clamped scroll speed that decays
 * and stops at the edges of `bounds`, or, while `panning` is set, runs an eased automatic sweep to
 * one edge, then the other, then back to centre. During a sweep, items that are not characters are
 * picked at random to play float animations, and `CheckFloaters` clears their `floating` flag once
 * the clip has played through. Each item must have a child named "Sticker" that carries a
 * `tk2dBaseSprite` and a `DreamObject`, plus an `Animator` on the item itself. `bounds` has to be
 * set through `SetBounds` before dragging or panning gives sensible motion.
 */
using UnityEngine;
using System;
using System.Collections;
using ValnoNor.Base;

namespace ValnoNor.Games.Dreaming
{
    public class DreamingBackground : SB_Base
    {
        /// <summary>
        /// Cap on held items; `AddItem` destroys the oldest one past this count.
        /// </summary>
        private const int MAX_ITEMS = 50;

        private float _scrollSpeed;
        private bool _mouseDown;
        /// <summary>
        /// Recent world-space pointer positions for the current drag, oldest first, capped at
        /// `_dragSensitivity` entries.
        /// </summary>
        private ArrayList _lastDrags = new ArrayList();
        private int _dragSensitivity = 20;
        /// <summary>
        /// Top scroll speed in world units per second; drag and `DragScroll` speeds are fractions
        /// of this.
        /// </summary>
        private float _scrollMax = 400;
        /// <summary>
        /// Rate in units per second squared at which a released scroll slows toward zero.
        /// </summary>
        private float _scrollDecel = 300;
        private float _bounce = 0.1f;
        private bool _dragging;
        private bool _dragable = true;
        /// <summary>
        /// Full world width of the background sprite, refreshed when the sprite is set.
        /// </summary>
        private float _width;
        private ArrayList _items = new ArrayList();
        GameObject _background;
        private string _backgroundName;
        public Bounds bounds;
        /// <summary>
        /// Number of pan legs: out to one edge, across to the other, then back to centre.
        /// </summary>
        int pantimes = 3;
        /// <summary>
        /// Duration in seconds of each pan leg.
        /// </summary>
        float _panmax = 2.5f;
        public bool panning;
        private int _pancount = 0;
        /// <summary>
        /// Sign, -1 or 1, of the edge the current pan leg heads to.
        /// </summary>
        private int _pandir;
        private float _panxstart, _panxend, _startPanTime;
        private ArrayList _floating =  new ArrayList();
        /// <summary>
        /// Indices into `_items` of objects still eligible to start floating in this sweep.
        /// </summary>
        private ArrayList _notFloating = new ArrayList();

        protected override void Start()
        {
            _background = gameObject;
            // Width is measured here so that edge checks work even if `SetBackground` is never
            // called.
            _width = _background.GetComponent<tk2dBaseSprite>().GetBounds().size.x;
        }

        public string GetName()
        {
            return _backgroundName;
        }

        public void SetBackground(string backName)
        {
            _backgroundName = backName;
            _background = gameObject;

            warn("Loading background sprite collection: " + backName);

            // Loads from the Resources path "Games/Dreaming/" plus the name; the sprite named "bg"
            // inside it becomes the background image.
            tk2dSpriteCollectionData tk2dc = Resources.Load("Games/Dreaming/"+backName, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;

            _background.GetComponent<tk2dBaseSprite>().SetSprite(tk2dc, "bg");

            // The new image can differ in size, so width is measured again for scroll and pan
            // limits.
            _width = _background.GetComponent<tk2dBaseSprite>().GetBounds().size.x;
        }

        public void RemoveAllItems()
        {

            warn("RemoveAllItems() _items.Count: " + _items.Count);
            // `RemoveItem` takes index 0 out of the list each pass, so the loop ends once every
            // item has been destroyed.
            while(_items.Count > 0) {
                GameObject obj = GetItemAt(0);
                RemoveItem(obj);
                GameObject.Destroy(obj);
                obj = null;
                warn("ITEM DESTROYED");
            }
            System.GC.Collect();
        }

        public void AddItem(GameObject obj)
        {
            _items.Add(obj);
            obj.transform.parent = _background.transform;

            // With 51 items the entry at index 0, the oldest, is destroyed, which brings the count
            // back to 50.
            if(_items.Count > MAX_ITEMS) {
                GameObject tobj = (GameObject)_items[0];
                _items.RemoveAt(0);
                GameObject.Destroy(tobj);
            }
        }

        public void RemoveItem(GameObject obj)
        {
            _items.Remove(obj);
        }

        public GameObject GetItemAt(int i)
        {
            return (GameObject)_items[i];
        }

        /// <summary>
        /// Returns the list itself, so callers that change it change this background's items.
        /// </summary>
        public ArrayList Items()
        {
            return _items;
        }

        public int ItemCount()
        {
            return _items.Count;
        }

        public void SetBounds(Bounds tb)
        {
            bounds = tb;
        }

        public void StartPan()
        {
            _pancount = 0;
            panning = true;

            // The sweep first heads toward the side the background is already offset to, with 0
            // counting as positive.
            if(transform.position.x < 0) {
                _pandir = -1;
            } else {
                _pandir = 1;
            }
            StartFloat();
            PanSetup();
        }

        public void PanSetup()
        {
            _panxstart = transform.position.x;
            // Target x where the background's edge lines up with the bounds edge; a width of 2000
            // and a bounds width of 800 give 600 times the direction.
            _panxend = (((_width - bounds.size.x)/2)*_pandir);
            _startPanTime = Time.time;
        }

        public GameObject GetItemAtPosition(Vector3 pos)
        {
            GameObject best = null;
            // The lowest z among hits wins; items at z 1000 or above are never returned.
            float bestZ = 1000;

            for (int i = 0; i < _items.Count; i++) {
                GameObject obj = (GameObject)_items[i];

                Bounds b = obj.transform.Find("Sticker").gameObject.GetComponent<tk2dBaseSprite>().GetBounds();
                float x = obj.transform.position.x;
                float xw = (b.size.x / 2) * obj.transform.localScale.x;
                float y = obj.transform.position.y;
                float yh = (b.size.y / 2) * obj.transform.localScale.y;
                // The test spans half the scaled width on each side of x but runs upward from y by
                // the full scaled height.
                if (pos.x > x - xw && pos.x < x + xw && pos.y > y && pos.y < y + (yh * 2)) {
                    Debug.LogError("FOUND");
                    if (obj.transform.position.z < bestZ) {
                        best = obj;
                        bestZ = obj.transform.position.z;
                    }
                }
            }
            return best;
        }

        private void StartFloat()
        {
            // Rebuilt from the current item order, so the stored indices hold only while `_items`
            // is unchanged.
            _notFloating.Clear();
            for (int i = 0; i < _items.Count; i++) {
                DreamObject obj = ((GameObject)_items[i]).transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
                if (obj.objectType != DreamObjectType.CHARACTER) {
                    _notFloating.Add(i);
                }
            }
        }

        private void DoFloat()
        {
            // Called once per pan frame, so on average about one frame in ten starts a float.
            if (UnityEngine.Random.Range(0, 100f) < 10) {
                if (_notFloating.Count > 0) {
                    int id = UnityEngine.Random.Range(0, _notFloating.Count);
                    int tid = (int)_notFloating[id];
                    // The pick leaves the pool even when its type has no float clip, so each
                    // object is tried once per sweep.
                    _notFloating.RemoveAt(id);
                    GameObject parent = (GameObject)_items[tid];
                    DreamObject dob = parent.transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
                    Animator anim = parent.GetComponent<Animator>();
                    int rid = 0;
                    if (dob.objectType == DreamObjectType.DECORATION_LARGE) {
                        // `Random.Range` with ints excludes the upper bound, so large decorations
                        // play Float1 or Float2 and medium ones play Float3 to Float5.
                        rid = 1 + UnityEngine.Random.Range(0, 2);
                        anim.Play("Float" + rid, -1, 0);
                        dob.floating = true;
                        Debug.LogError("FLOATING " + tid);
                    } else if (dob.objectType == DreamObjectType.DECORATION_MEDIUM) {
                        rid = 3 + UnityEngine.Random.Range(0, 3);
                        anim.Play("Float" + rid, -1, 0);
                        dob.floating = true;
                    }
                }
            }
        }

        private void CheckFloaters()
        {
            for (int i = 0; i < _items.Count; i++) {
                DreamObject dob = ((GameObject)_items[i]).transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
                if (dob.floating) {
                    Animator anim = ((GameObject)_items[i]).GetComponent<Animator>();
                    // A normalized time of 1 or more on layer 0 means the float clip has played
                    // through once.
                    if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
                        dob.floating = false;
                    }
                }
            }
        }

        private void ResetDrag() 
        {
            while(_lastDrags.Count > 0) {
                _lastDrags.RemoveAt(0);
            }
        }

        public void Disable()
        {
            // Clears drag state and momentum so the background stops at once; `Enable` only allows
            // dragging again.
            _dragable = false;
            _dragging = false;
            _mouseDown = false;
            _scrollSpeed = 0;
        }

        public void Enable()
        {
            _dragable = true;
        }

        public bool IsInBounds(Vector3 pos)
        {
            if(pos.x > bounds.min.x) {
                if(pos.x < bounds.max.x) {
                    if(pos.y > bounds.min.y) {
                        if(pos.y < bounds.max.y) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void DragScroll(float dpc)
        {
            // Negative fraction scrolls right; for example, a dpc of 0.5 sets the speed to -200,
            // which then decays like a released drag.
            _scrollSpeed = -1 * dpc * _scrollMax;
        }

        void Update()
        {
            if(!panning){

                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                if(_dragable){
                    if(Input.GetMouseButtonDown(0)) {
                        _mouseDown = true;
                        ResetDrag();
                        // The press position becomes the reference point that later drag frames
                        // measure against.
                        _lastDrags.Add(pos);
                        _scrollSpeed = 0;
                    } else if(Input.GetMouseButtonUp(0)) {
                        _mouseDown = false;
                    }
                    // Reset each frame so momentum decay runs whenever the pointer is up or
                    // outside the bounds.
                    _dragging = false;

                    if(_mouseDown && IsInBounds(pos)) {
                        Vector3 lpos = (Vector3)_lastDrags[0];

                        // The distance is measured from the oldest kept sample, up to 20 frames
                        // back, which smooths the speed.
                        float dist = pos.x - lpos.x;
                        float max = bounds.size.x * 10;
                        // For example, a bounds width of 10 and a frame of 0.02 s give a divisor
                        // of 2, so a 1-unit drag yields 0.5, or 200 units per second.
                        float ss = dist / (max * Time.deltaTime);
                        if (ss > 1) {
                            ss = 1;
                        } else if (ss < -1) {
                            ss = -1;
                        }
                        _scrollSpeed = ss * _scrollMax;

                        _lastDrags.Add(pos);
                        if(_lastDrags.Count > _dragSensitivity) {
                            _lastDrags.RemoveAt(0);
                        }

                        _dragging = true;
                    }
                }

                if(!_dragging) {
                    if(_scrollSpeed > 0) {
                        // A speed of 200 with a frame of 0.1 s drops to 170; it is clamped so it
                        // never crosses zero.
                        _scrollSpeed -= Time.deltaTime * _scrollDecel;
                        if(_scrollSpeed < 0) {
                            _scrollSpeed = 0;
                        }
                    } else if(_scrollSpeed < 0) {
                        _scrollSpeed += Time.deltaTime * _scrollDecel;
                        if(_scrollSpeed > 0) {
                            _scrollSpeed = 0;
                        }
                    }
                }

                if(_scrollSpeed != 0) {
                    float newX = _background.transform.position.x + Time.deltaTime * _scrollSpeed;
                    // Stops when the move would pull the background's left edge inside `bounds`;
                    // for a width of 2000 and a min x of -400 this happens once newX reaches 600.
                    if(newX - (_width/2) >= bounds.min.x) {
                        _scrollSpeed *= -_bounce;
                        // With the speed zeroed, the position update below leaves x where it is.
                        _scrollSpeed = 0;
                    } else if(newX + (_width/2) <= bounds.max.x) {
                        _scrollSpeed *= -_bounce;
                        _scrollSpeed = 0;
                    }

                    _background.transform.position = new Vector3(_background.transform.position.x + Time.deltaTime * _scrollSpeed, _background.transform.position.y, _background.transform.position.z);
                }
            } else {
                // Ease-in-out over _panmax seconds. t is rescaled so that t = 1 falls at the
                // midpoint. The first half is quadratic ease-in to start + c/2, and the second
                // half eases out to start + c. For example, with _panmax 2.5, t reaches 1 at 1.25
                // s and the sweep ends at 2.5 s, where t is held so a long frame still lands on c.
                float t = Mathf.Min(Time.time - _startPanTime, _panmax);
                float b = 0;
                float c = _panxend - _panxstart;
                t /= _panmax/2;
                if(t < 1) {
                    b = c/2 * t * t + _panxstart;
                } else {
                    t--;
                    b = -(c/2) * (t * (t - 2) - 1) + _panxstart;
                }

                DoFloat();

                _background.transform.position = new Vector3(b, _background.transform.position.y, _background.transform.position.z);

                // A leg counts as finished once b comes within one world unit of its target, which
                // it reaches at the end time at the latest.
                if(Mathf.Abs(b - _panxend) < 1) {
                    // Each finished leg flips direction; with three legs, count 2 sends the last
                    // leg to centre and count 3 ends the sweep.
                    _pandir *= -1;
                    _pancount++;
                    if(_pancount == pantimes-1) {
                        _panxstart = transform.position.x;
                        _panxend = 0;
                        _startPanTime = Time.time;
                    } else if(_pancount == pantimes) {
                        panning = false;
                        // Refills the float pool so that the next sweep can pick every
                        // non-character item again.
                        StartFloat();
                    } else{
                        PanSetup();
                    }
                }
            }

            // Runs in both modes, so floats that start near the end of a sweep are still cleared
            // once they finish.
            CheckFloaters();
        }

        void OnDestroy()
        {
            _lastDrags = null;
            _items = null;
            _background = null;
            warn("BACKGROUND REMOVED");
        }
    }
}
