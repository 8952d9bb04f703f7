/*
 * Runs a track-building game scene. SetupBoard picks a random 4×7 layout for the skill level.
 * CreateLayout builds tiles, guides and toys from that layout and hides some track pieces, and
 * SetupCarousel offers the six track shapes. PlaceItem checks each piece tapped or dragged from
 * the carousel against _board and _missingPieces. When no pieces are missing, UpdateReady's state
 * machine slides the carousel away and runs the train through the tiles in MoveTrain, where each
 * car picks up its paired toy; IntoDrawer then puts the three toys away and EndGame loads the
 * outro.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using ValnoNor.Base;
using ValnoNor.Scenes;
using ValnoNor.Data;
using ValnoNor.Sound;
using ValnoNor.Popups;
using ValnoNor.Controls;
using ValnoNor.Utils;
using ValnoNor.Cam;

namespace ValnoNor.Games.ToyTidy
{
    public class ToyTidyGame : SB_GameScene
    {
        /// <summary>
        /// Values for _gameState; UpdateReady runs one branch per value each frame. The scene
        /// starts in GSTATE_INTRO and then goes CAROUSELON, IDLE and DRAGGING back and forth,
        /// CAROUSELOFF, TRAIN, DRAWERS and finally ENDANIM.
        /// </summary>
        const int GSTATE_IDLE = 0;
        const int GSTATE_DRAGGING = 1;
        const int GSTATE_ENDANIM = 2;
        const int GSTATE_CAROUSELON = 3;
        const int GSTATE_CAROUSELOFF = 4;
        const int GSTATE_TRAIN = 5;
        const int GSTATE_DRAWERS = 6;
        const int GSTATE_INTRO = 7;

        const float ITEM_SCALE = 1.0f;
        const int MAX_ITEMS = 30;
        /// <summary>
        /// Centre of board cell (row 0, column 0) is x = -204, y = 104. Cell (row j, column i) sits
        /// at (BOARD_SX + i*68, BOARD_SY - j*68), so rows go down the screen and the bottom row 3
        /// is at y = -100.
        /// </summary>
        const float BOARD_SX = -238.0f+34.0f;
        const float BOARD_SY = 138.0f-34.0f;
        const float BOARD_GAPX = 68.0f;
        const float BOARD_GAPY = 68.0f;
        /// <summary>
        /// Toy sprites are named toy_1 to toy_MAXTOYS; CreateLayout draws from this range without
        /// repeats.
        /// </summary>
        const int MAXTOYS = 19;
        /// <summary>
        /// A car picks up its paired toy once their centres are closer than this, which is more
        /// than one cell gap of 68.
        /// </summary>
        const float TOY_RANGE = 90.0f;
        int _gameState = GSTATE_INTRO;
        /// <summary>
        /// Seconds left until the next idle prompt; UpdateReady counts it down and ResetIdle
        /// refills it from _maxIdle2.
        /// </summary>
        float _idleCount2 = 10.0f;
        float _maxIdle2 = 10.0f;
        /// <summary>
        /// Index of the next idle prompt in PlayIdleVO, wrapping at _idles.
        /// </summary>
        protected int _idleNum2 = 0;
        ArrayList _placedItems = new ArrayList();

        /////////////////
        // Carousel
        /////////////////
        bool _mouseDown = false;
        /// <summary>
        /// Units per second the carousel slides in or out in UpdateReady.
        /// </summary>
        float _carouselSpeed = 500.0f;
        /// <summary>
        /// Set in Start on screens narrower than 980 pixels, with 128 MB or less of graphics
        /// memory, or on the tk2d "1x" platform.
        /// </summary>
        bool lowMem = false;
        SB_BaseCarousel _carousel;
        public GameObject _carouselContentHolder;
        float _carouselHeight;
        float _carouselWidth;
        float _carouselTop;
        /// <summary>
        /// Whether the pointer was over the carousel on the previous CheckForCarouselInput call; a
        /// drag starts when this is true and the pointer is now outside.
        /// </summary>
        bool _inCarousel;
        ArrayList _availableItems;
        /// <summary>
        /// x is a right-hand limit and y a lower limit for starting a drag out of the carousel;
        /// both are computed in SetupCarousel.
        /// </summary>
        Vector2 _tickBounds;

        /////////////////
        // Drag & Drop
        /////////////////
        GameObject _dragItem;
        /// <summary>
        /// Pointer offset from the dragged object's position, subtracted in DraggingState so the
        /// object keeps its grip point; zero for items pulled from the carousel.
        /// </summary>
        Vector2 _dragOffset;

        /////////////////
        // Screen Bounds
        /////////////////
        float _screenWidth;
        float _screenHeight;
        float _offsetX;
        float _offsetY;

        bool _dragging;

        /// <summary>
        /// Number of track pieces CreateLayout removes; SetupBoard sets 3, 5 or 8 by skill level.
        /// </summary>
        int _numMissing = 3;

        /// <summary>
        /// Indexed [row, column], 4 rows by 7 columns. Values: 0 empty, 9 toy, 1 vertical track, 2
        /// horizontal track, 3 joins left and bottom edges, 4 left and top, 5 top and right, 6
        /// right and bottom, as traced through GetStartPos and GetNextTile. A carousel item's
        /// objectId + 1 equals these track values.
        /// </summary>
        int[,] _board;
        /// <summary>
        /// Same [row, column] shape as _board; every cell gets an object, which is inactive unless
        /// it shows a placed track piece.
        /// </summary>
        GameObject[,] _tiles = new GameObject[4, 7];
        /// <summary>
        /// Train cars in the child order of Game/Train. Car 0 leads, because AddTrain puts it
        /// furthest right while all cars head right.
        /// </summary>
        ArrayList _train = new ArrayList();
        /// <summary>
        /// Cells whose track piece is still to be placed, stored as Vector2(row, column). This is
        /// the reverse of the (column, row) order used by TrainPart.pos and GridPos.
        /// </summary>
        ArrayList _missingPieces;
        /// <summary>
        /// Units per second taken off _trainTileDist; SetupBoard lowers it to 80 at skill level 0.
        /// </summary>
        float _trainSpeed = 120.0f;
        /// <summary>
        /// Distance left across the current tile. Starting at half of _trainTileMaxDist makes the
        /// first step begin where AddTrain placed the cars, at the tile centres.
        /// </summary>
        float _trainTileDist = 34.0f;
        /// <summary>
        /// Length of one tile's path, the same as BOARD_GAPX; 68 / 120 gives about 0.57 s per tile
        /// at the default speed.
        /// </summary>
        float _trainTileMaxDist = 68.0f;

        /// <summary>
        /// Toy components in row-major creation order from CreateLayout; toy i is paired with car i
        /// in MoveTrain and with drawer i in IntoDrawer.
        /// </summary>
        ArrayList _toys = new ArrayList();
        ArrayList _drawers = new ArrayList();
        /// <summary>
        /// How many toys IntoDrawer has already put away; the toy and the drawer it works on share
        /// this index.
        /// </summary>
        int _drawerNum = 0;
        
        /// <summary>
        /// Number of prompts PlayIdleVO cycles through, one per branch.
        /// </summary>
        int _idles = 7;
        static Dictionary<string, int> dg;

        public ToyTidyGame()
                : base()
        {

        }

        /// <summary>
        /// Reads settings handed over from a previous scene, detects low-memory devices and
        /// collects the drawers. It then builds the board and carousel, so both exist before
        /// base.Start runs and the opening narration plays.
        /// </summary>
        protected override void Start()
        {
            // USER_SCENE_CONFIG_OBJECT is a one-shot hand-over: it is copied into
            // SCENE_CONFIG_OBJECT and cleared so it is not read again. HandleOnPopupEvent is what
            // fills it.
            if (GameConfig.USER_SCENE_CONFIG_OBJECT != null)
            {
                SB_BaseScene.SCENE_CONFIG_OBJECT = GameConfig.USER_SCENE_CONFIG_OBJECT;
                GameConfig.USER_SCENE_CONFIG_OBJECT = null;
            }

            if (SB_BaseScene.SCENE_CONFIG_OBJECT != null)
            {
                // Each key is applied only when present, so a missing key leaves the field's
                // existing value.
                if (SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel") != null)
                {
                    _skillLevel = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel");
                }

                if (SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId") != null)
                {
                    _gameId = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId");
                }
            }

            // The game config node is looked up by GameConfig.GAME_ID, not by the _gameId read
            // above.
            _gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());
            _gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);

            if (Screen.width < 980)
            {
                lowMem = true;
            }
            if (SystemInfo.graphicsMemorySize <= 128)
            {
                lowMem = true;
            }
            if (tk2dSystem.CurrentPlatform == "1x")
            {
                lowMem = true;
            }
            // Drawers are kept in child order; IntoDrawer sends toy i to drawer i and uses only
            // the first three.
            GameObject drawers = transform.Find("Game/Drawers").gameObject;
            for (int i=0; i<drawers.transform.childCount; i++)
            {
                _drawers.Add( drawers.transform.GetChild(i).gameObject );
            }
            // SetupBoard needs the _skillLevel read above to choose the layout.
            SetupBoard();
            SetupCarousel();

            base.Start();

            SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_drag", 1.0f);
        }

        public void PlayIntroAudio()
        {
        }

        /// <summary>
        /// Scales a camera-space length by defaultZoom / ZoomFactor; for example, with defaultZoom
        /// 1 and ZoomFactor 2, 100 becomes 50.
        /// </summary>
        private float ZoomPoint(float pt)
        {
            return pt * (SB_GameCamera.defaultZoom / tk2dCamera.Instance.ZoomFactor);
        }

        /// <summary>
        /// Picks one of the hand-written layouts for the skill level (3 at level 0, 4 at level 1, 5
        /// otherwise) and sets how many pieces go missing, then builds the tiles and places the
        /// train. Every layout has exactly three 9 cells, matching the three drawers IntoDrawer
        /// fills. Every layout also has the same bottom row 5,2,2,2,2,2,4, on which AddTrain places
        /// the train.
        /// </summary>
        private void SetupBoard()
        {
            int layout = 0;
            if (_skillLevel == 0)
            {
                _numMissing = 3;
                // Random.Range with int arguments excludes the upper bound, so layout is 0, 1 or
                // 2.
                layout = Random.Range(0, 3);
                if (layout == 0)
                {
                    _board = new int[,] { { 0, 0, 0, 0, 0, 0, 0 }, { 9, 0, 0, 9, 0, 0, 9 }, { 6, 2, 2, 2, 2, 2, 3 }, { 5, 2, 2, 2, 2, 2, 4 } };
                }
                else if (layout == 1)
                {
                    _board = new int[,] { { 9, 0, 0, 0, 0, 0, 9 }, { 6, 2, 2, 2, 2, 2, 3 }, { 1, 0, 0, 9, 0, 0, 1 }, { 5, 2, 2, 2, 2, 2, 4 } };
                }
                else if (layout == 2)
                {
                    _board = new int[,] { { 6, 2, 2, 2, 2, 2, 3 }, { 1, 0, 0, 9, 0, 0, 1 }, { 1, 9, 0, 0, 0, 9, 1 }, { 5, 2, 2, 2, 2, 2, 4 } };
                }

                // The train is slower at the easiest level: one tile takes 68 / 80 = 0.85 s.
                _trainSpeed = 80;
            }
            else if (_skillLevel == 1)
            {
                _numMissing = 5;
                layout = Random.Range(0, 4);
                if (layout == 0)
                {
                    _board = new int[,] { {0,0,6,2,3,0,9}, {6,2,4,9,5,2,3}, {1,9,0,0,0,0,1}, {5,2,2,2,2,2,4} };
                }
                else if (layout == 1)
                {
                    _board = new int[,] { {0,9,0,0,0,0,0}, {6,2,3,9,6,2,3}, {1,0,5,2,4,9,1}, {5,2,2,2,2,2,4} };
                }
                else if (layout == 2)
                {
                    _board = new int[,] { {6,2,3,9,6,2,3}, {1,9,1,0,1,9,1}, {1,0,5,2,4,0,1}, {5,2,2,2,2,2,4} };
                }
                else if (layout == 3)
                {
                    _board = new int[,] { {6,2,3,6,2,2,3}, {1,9,1,5,3,9,1}, {1,0,5,2,4,9,1}, {5,2,2,2,2,2,4} };
                }
            }
            else
            {
                // Any skill level other than 0 and 1 uses the hardest set.
                _numMissing = 8;
                layout = Random.Range(0, 5);
                if (layout == 0)
                {
                    _board = new int[,] { {6,3,9,0,9,6,3}, {1,5,3,0,0,1,1}, {1,9,5,2,2,4,1}, {5,2,2,2,2,2,4} };
                }
                else if (layout == 1)
                {
                    _board = new int[,] { {9,6,2,2,3,9,0}, {0,5,3,0,5,2,3}, {6,2,4,9,0,0,1}, {5,2,2,2,2,2,4} };
                }
                else if (layout == 2)
                {
                    _board = new int[,] { {6,2,2,2,2,3,0}, {1,9,6,2,2,4,9}, {1,9,5,2,2,2,3}, {5,2,2,2,2,2,4} };
                }
                else if (layout == 3)
                {
                    _board = new int[,] { {6,2,3,6,2,2,3}, {1,9,1,5,3,9,1}, {1,0,5,2,4,9,1}, {5,2,2,2,2,2,4} };
                }
                else if (layout == 4)
                {
                    _board = new int[,] { {0,0,6,3,9,6,3}, {9,6,4,5,3,1,1}, {6,4,9,0,5,4,1}, {5,2,2,2,2,2,4} };
                }
            }
            // AddTrain reads positions from _tiles, so CreateLayout must run first.
            CreateLayout();
            AddTrain();
        }

        /// <summary>
        /// Car i of Game/Train goes to the centre of bottom-row column 4 - i, facing right
        /// (direction 1). Car 0 is therefore at column 4 with the rest trailing to its left.
        /// TrainPart.pos is stored as (column, row).
        /// </summary>
        private void AddTrain()
        {
            GameObject train = transform.Find("Game/Train").gameObject;
            for (int i=0; i<train.transform.childCount; i++)
            {
                GameObject car = train.transform.GetChild(i).gameObject;
                _train.Add(car);

                car.transform.position = _tiles[3,4 - i].transform.position;
                TrainPart part = car.GetComponent<TrainPart>();
                part.direction = 1;
                part.pos = new Vector2(4-i, 3);
            }
        }

        /// <summary>
        /// Called each frame in GSTATE_DRAWERS. Moves the toy at _drawerNum straight toward its
        /// drawer at TOY_SPEED. On arrival the toy snaps into place, shrinks to 0.4 and becomes a
        /// child of the drawer's Drawer object so it moves with it, and the drawer's Close
        /// animation plays. After three toys the state becomes GSTATE_ENDANIM and EndGame runs.
        /// </summary>
        private void IntoDrawer()
        {
            if (_drawerNum < 3)
            {
                GameObject toy = ((Toy)_toys[_drawerNum]).gameObject;
                GameObject drawer = (GameObject)_drawers[_drawerNum];
		        float diffX = drawer.transform.position.x - toy.transform.position.x;
		        float diffY = drawer.transform.position.y - toy.transform.position.y;
		        float distance = Mathf.Sqrt(diffX*diffX+diffY*diffY);
                // Distance for this frame; at 60 fps this is about 6.7 units.
                float moveDist = Time.deltaTime * TOY_SPEED;
                
		        // Snapping when the remaining distance is within one step keeps the toy from
		        // overshooting the drawer.
		        if (distance <= moveDist)
                {
                    toy.transform.position = drawer.transform.position;
                    toy.transform.localScale = new Vector2(0.4f, 0.4f);
                    toy.transform.parent = drawer.transform.Find("Drawer").gameObject.transform;
                    tk2dBaseSprite tbs = toy.GetComponent<tk2dBaseSprite>();
                    tbs.SortingOrder = 6;
                    // Advancing here makes the next frame start on the next toy and drawer.
                    _drawerNum++;
                    Animator drawerAnim = drawer.GetComponent<Animator>();
                    drawerAnim.Play("Close");
                    SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndSwitch1", 0.6f);
                }
                else
                {
                    // diffX/distance and diffY/distance form the unit direction. distance is
                    // above moveDist here, so it is never zero.
                    toy.transform.position = new Vector2(toy.transform.position.x+diffX/distance*moveDist, toy.transform.position.y+diffY/distance*moveDist);
                }
            }
		    else
		    {
                // Leaving GSTATE_DRAWERS before EndGame means UpdateReady no longer calls this
                // method, so EndGame runs once.
                _gameState = GSTATE_ENDANIM;
			    EndGame();
		    }
        }

        /// <summary>
        /// Units per second for a toy flying to a car or a drawer.
        /// </summary>
        const float TOY_SPEED = 400.0f;
        /// <summary>
        /// Advances every car along its current tile for progress pc. UpdateReady passes
        /// remaining/total distance, so pc is flipped to run from 0 at the entry edge to 1 at the
        /// exit edge. At pc 1 each car moves to its next cell and heading. Each car also handles
        /// its paired toy: it picks the toy up when close, the toy flies to the car, then rides
        /// along. When all paired toys are on board and the lead car is past the middle of its
        /// start cell, GSTATE_DRAWERS begins.
        /// </summary>
        private void MoveTrain(float pc)
        {
            pc = 1.0f - pc;
            bool allCollected = true;
            for (int i=0; i<_train.Count; i++)
            {
                GameObject car = (GameObject)_train[i];
                TrainPart part = car.GetComponent<TrainPart>();
                Debug.LogError((int)part.pos.y + " " + (int)part.pos.x);
                int tiletype = _board[(int)part.pos.y, (int)part.pos.x];
                GameObject tile = _tiles[(int)part.pos.y, (int)part.pos.x];

                // Entry and exit points are midpoints of tile edges for this tile type and
                // heading. For tile 3 heading right from a tile at (x, y), start is (x-34, y) and
                // end is (x, y-34).
                Vector2 startPos = GetStartPos(tile, tiletype, part.direction);
                Vector2 endPos = GetEndPos(tile, tiletype, part.direction);
                // The heading angle eases from the entry angle to the exit angle. For tile 3
                // heading right (0°) with a change of 90, the angle is 0 - pc*90. It reaches -90°,
                // the same as 270°, which GetRot gives for the new heading down.
                car.transform.rotation = Quaternion.Euler(new Vector3(0, 0, GetRot(part.direction)-pc*GetRotChange(tiletype, part.direction)));
                // Types 1 and 2 are straight and move linearly. Curves use Vector3.Slerp, which
                // interpolates the two points as vectors from the world origin, so the path bends
                // instead of running straight.
                if (tiletype < 3)
                {
                    car.transform.position = new Vector2(startPos.x+(endPos.x-startPos.x)*pc, startPos.y+(endPos.y-startPos.y)*pc);
                }
                else
                {
                    car.transform.position = Vector3.Slerp(startPos, endPos, pc);
                }
			    // pc is exactly 1 only after UpdateReady clamps the distance to 0, and all cars
			    // share pc, so every car changes cell in the same frame.
			    if (pc >= 1.0f)
			    {
                    part.pos = GetNextTile(part.pos, tiletype, part.direction);
                    part.direction = GetNextDir(tiletype, part.direction);
			    }
                // Car i deals only with toy i; cars beyond the toy count carry nothing.
                if (i < _toys.Count)
                {
                    Toy toy = (Toy)_toys[i];
                    float diffX = car.transform.position.x - toy.gameObject.transform.position.x;
                    float diffY = car.transform.position.y - toy.gameObject.transform.position.y;
                    float distance = Mathf.Sqrt(diffX * diffX + diffY * diffY);
                    if (!toy.collected)
                    {
                        allCollected = false;
                        // Pick-up is allowed only once the car has left the bottom row 3, where
                        // the train starts.
                        if (part.pos.y < 3 && distance < TOY_RANGE)
                        {
                            // collected and flying go true together, so the next frames take the
                            // flying branch. PlayPickupVO already counts this toy as collected.
                            toy.collected = true;
                            toy.flying = true;
                            toy.gameObject.transform.localScale = new Vector2(1.1f, 1.1f);
                            PlayPickupVO();
                        }
                    }
                    else if (toy.flying)
                    {
                        float moveDist = Time.deltaTime * TOY_SPEED;
                        // Same snap-on-arrival as IntoDrawer; after this, the toy's position is
                        // copied from the car every frame.
                        if (distance <= moveDist)
                        {
                            toy.gameObject.transform.position = car.transform.position;
                            toy.gameObject.transform.localScale = new Vector2(0.6f, 0.6f);
                            toy.flying = false;
                        }
                        else
                        {
                            toy.gameObject.transform.position = new Vector2(toy.gameObject.transform.position.x + diffX / distance * moveDist, toy.gameObject.transform.position.y + diffY / distance * moveDist);
                        }
                    }
                    else
                    {
                        toy.gameObject.transform.position = car.transform.position;
                    }
                }
            }

            // Reset for the next tile once every car has moved on; UpdateReady lowers it again
            // from 68.
            if (pc >= 1.0f)
            {
                _trainTileDist = _trainTileMaxDist;
            }
            else if (pc > 0.5f && allCollected)
            {
                // This else-if runs only mid-tile, after the cells were last updated. Requiring pc
                // > 0.5 on cell (4, 3) stops the lead car just past the centre of the cell where
                // AddTrain placed it.
                GameObject leadCar = (GameObject)_train[0];
                TrainPart part = leadCar.GetComponent<TrainPart>();
                if ((int)part.pos.y == 3 && (int)part.pos.x == 4)
                {
                    // The last car's Item child switches from the Walk animation set in StartTrain
                    // to Idle.
                    GameObject trainLastItem = ((GameObject)_train[_train.Count-1]).transform.Find("Item").gameObject;
                    tk2dSpriteAnimator itemAnimator = trainLastItem.GetComponent<tk2dSpriteAnimator>();
                    itemAnimator.Play("Idle");
                    _gameState = GSTATE_DRAWERS;
                }
            }
        }

        /// <summary>
        /// Sprite angle for a heading: 0 up is 90°, 1 right is 0°, 2 down is 270° and 3 left is
        /// 180°. Any other value gives 0°.
        /// </summary>
        private float GetRot(int dir)
        {
            if (dir == 2)
            {
                return 270;
            }
            else if (dir == 1)
            {
                return 0;
            }
            else if (dir == 0)
            {
                return 90;
            }
            else if (dir == 3)
            {
                return 180;
            }
            return 0;
        }

        /// <summary>
        /// Amount MoveTrain subtracts from GetRot(dir) over a tile, chosen so the end angle matches
        /// the new heading from GetNextDir. For example, tile 4 entered heading right ends at 0 -
        /// (-90) = 90°, heading up. Straight tiles, and tile/heading pairs with no entry, give 0.
        /// </summary>
        private float GetRotChange(int tiletype, int dir)
        {
            // straight
            if (tiletype == 1)
            {
                return 0;
            }
            else if (tiletype == 2)
            {
                return 0;
            }

            if (tiletype == 3)
            {
                if (dir == 1)
                {
                    return 90;
                }
                else if (dir == 0)
                {
                    return -90;
                }
            }
            if (tiletype == 4)
            {
                if (dir == 1)
                {
                    return -90;
                }
                else if (dir == 2)
                {
                    return 90;
                }
            }
            if (tiletype == 5)
            {
                if (dir == 3)
                {
                    return 90;
                }
                else if (dir == 2)
                {
                    return -90;
                }
            }
            if (tiletype == 6)
            {
                if (dir == 3)
                {
                    return -90;
                }
                else if (dir == 0)
                {
                    return 90;
                }
            }
            return 0;
        }

        /// <summary>
        /// Midpoint of the edge a car enters through, for this tile type and heading; half a tile
        /// is 34 units. Pairs where the tile has no entry for that heading return (-1, -1).
        /// </summary>
        private Vector2 GetStartPos(GameObject tile, int tiletype, int dir)
        {
            float halfTileX = BOARD_GAPX / 2.0f;
            float halfTileY = BOARD_GAPY / 2.0f;
            
            // straight
            if (tiletype == 1)
            {
                if (dir == 0)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y-halfTileY);
                }
                else if (dir == 2)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y+halfTileY);
                }
            }
            else if (tiletype == 2)
            {
                if (dir == 1)
                {
                    return new Vector2(tile.transform.position.x-halfTileX,tile.transform.position.y);
                }
                else if (dir == 3)
                {
                    return new Vector2(tile.transform.position.x+halfTileX,tile.transform.position.y);
                }
            }

            if (tiletype == 3)
            {
                if (dir == 1)
                {
                    return new Vector2(tile.transform.position.x-halfTileX,tile.transform.position.y);
                }
                else if (dir == 0)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y-halfTileY);
                }
            }
            if (tiletype == 4)
            {
                if (dir == 1)
                {
                    return new Vector2(tile.transform.position.x-halfTileX,tile.transform.position.y);
                }
                else if (dir == 2)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y+halfTileY);
                }
            }
            if (tiletype == 5)
            {
                if (dir == 3)
                {
                    return new Vector2(tile.transform.position.x+halfTileX,tile.transform.position.y);
                }
                else if (dir == 2)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y+halfTileY);
                }
            }
            if (tiletype == 6)
            {
                if (dir == 3)
                {
                    return new Vector2(tile.transform.position.x+halfTileX,tile.transform.position.y);
                }
                else if (dir == 0)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y-halfTileY);
                }
            }
            return new Vector2(-1,-1);
        }

        /// <summary>
        /// Midpoint of the edge the car leaves through; together with GetStartPos this mirrors the
        /// connections listed for _board. Unhandled pairs return (-1, -1).
        /// </summary>
        private Vector2 GetEndPos(GameObject tile, int tiletype, int dir)
        {
            float halfTileX = BOARD_GAPX / 2.0f;
            float halfTileY = BOARD_GAPY / 2.0f;
            
            // straight
            if (tiletype == 1)
            {
                if (dir == 0)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y+halfTileY);
                }
                else if (dir == 2)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y-halfTileY);
                }
            }
            else if (tiletype == 2)
            {
                if (dir == 1)
                {
                    return new Vector2(tile.transform.position.x+halfTileX,tile.transform.position.y);
                }
                else if (dir == 3)
                {
                    return new Vector2(tile.transform.position.x-halfTileX,tile.transform.position.y);
                }
            }

            if (tiletype == 3)
            {
                if (dir == 1)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y-halfTileY);
                }
                else if (dir == 0)
                {
                    return new Vector2(tile.transform.position.x-halfTileX,tile.transform.position.y);
                }
            }
            if (tiletype == 4)
            {
                if (dir == 2)
                {
                    return new Vector2(tile.transform.position.x-halfTileX,tile.transform.position.y);
                }
                else if (dir == 1)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y+halfTileY);
                }
            }
            if (tiletype == 5)
            {
                if (dir == 3)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y+halfTileY);
                }
                else if (dir == 2)
                {
                    return new Vector2(tile.transform.position.x+halfTileX,tile.transform.position.y);
                }
            }
            if (tiletype == 6)
            {
                if (dir == 3)
                {
                    return new Vector2(tile.transform.position.x,tile.transform.position.y-halfTileY);
                }
                else if (dir == 0)
                {
                    return new Vector2(tile.transform.position.x+halfTileX,tile.transform.position.y);
                }
            }
            
            return new Vector2(-1,-1);
        }

        /// <summary>
        /// Neighbour cell reached through the exit edge, in (column, row) order; the row decreases
        /// going up. For example, tile 6 at (0, 0) entered heading left (3) leads down to (0, 1).
        /// Unhandled pairs return (-1, -1).
        /// </summary>
        private Vector2 GetNextTile(Vector2 tilePos, int tiletype, int dir)
        {
            // straight
            if (tiletype == 1)
            {
                if (dir == 0)
                {
                    return new Vector2(tilePos.x, tilePos.y-1);
                }
                else if (dir == 2)
                {
                    return new Vector2(tilePos.x, tilePos.y+1);
                }
            }
            else if (tiletype == 2)
            {
                if (dir == 1)
                {
                    return new Vector2(tilePos.x+1, tilePos.y);
                }
                else if (dir == 3)
                {
                    return new Vector2(tilePos.x-1, tilePos.y);
                }
            }

            if (tiletype == 3)
            {
                if (dir == 1)
                {
                    return new Vector2(tilePos.x, tilePos.y+1);
                }
                else if (dir == 0)
                {
                    return new Vector2(tilePos.x-1, tilePos.y);
                }
            }
            if (tiletype == 4)
            {
                if (dir == 1)
                {
                    return new Vector2(tilePos.x, tilePos.y-1);
                }
                else if (dir == 2)
                {
                    return new Vector2(tilePos.x-1, tilePos.y);
                }
            }
            if (tiletype == 5)
            {
                if (dir == 3)
                {
                    return new Vector2(tilePos.x, tilePos.y-1);
                }
                else if (dir == 2)
                {
                    return new Vector2(tilePos.x+1, tilePos.y);
                }
            }
            if (tiletype == 6)
            {
                if (dir == 3)
                {
                    return new Vector2(tilePos.x, tilePos.y+1);
                }
                else if (dir == 0)
                {
                    return new Vector2(tilePos.x+1, tilePos.y);
                }
            }
            return new Vector2(-1,-1);
        }

        /// <summary>
        /// Heading after crossing the tile. Curves check one heading and return the other result
        /// for anything else: tile 3 turns right (1) into down (2) and any other heading into left
        /// (3). Straight tiles keep the heading, and unknown types give 0.
        /// </summary>
        private int GetNextDir(int tiletype, int dir)
        {
            // straight
            if (tiletype == 1)
            {
                return dir;
            }
            else if (tiletype == 2)
            {
                return dir;
            }

            if (tiletype == 3)
            {
                if (dir == 1)
                {
                    return 2;
                }
                return 3;
            }
            if (tiletype == 4)
            {
                if (dir == 1)
                {
                    return 0;
                }
                return 3;
            }
            if (tiletype == 5)
            {
                if (dir == 3)
                {
                    return 0;
                }
                return 1;
            }
            if (tiletype == 6)
            {
                if (dir == 3)
                {
                    return 2;
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Walks _board row by row, creating a tile and a guide for every cell from the
        /// Game/DragItem template. Track cells get the track_0N sprite on the tile (order 10) and
        /// track_0N_guide on the guide (order 5). Toy cells get a Toy clone with a random,
        /// unrepeated toy sprite, and other cells hide both objects. Then _numMissing random track
        /// tiles in rows 0 to 2 are hidden while their guides stay visible.
        /// </summary>
        private void CreateLayout()
        {
            // Pool of 1..MAXTOYS; each draw removes its number, so no toy sprite appears twice.
            ArrayList toyNums = new ArrayList();
            for (int i=1; i<=MAXTOYS; i++)
            {
                toyNums.Add(i);
            }
            ArrayList availBoard = new ArrayList();
            _missingPieces = new ArrayList();
            for (int j = 0; j < _board.GetLength(0); j++)
            {
                for (int i = 0; i < _board.GetLength(1); i++)
                {
                    GameObject tile = (GameObject)Instantiate( transform.Find("Game/DragItem").gameObject );
                    GameObject guide = (GameObject)Instantiate( transform.Find("Game/DragItem").gameObject );
                    _tiles[j,i] = tile;

                    tile.transform.position = new Vector2(BOARD_SX + i * BOARD_GAPX, BOARD_SY - j * BOARD_GAPY);
                    tile.transform.parent = transform.Find("Game/Tiles").gameObject.transform;
                    guide.transform.position = new Vector2(BOARD_SX + i * BOARD_GAPX, BOARD_SY - j * BOARD_GAPY);
                    guide.transform.parent = transform.Find("Game/Shadow").gameObject.transform;

                    Debug.LogError( j + "," + i + " " + _board[j,i] );
                    if (_board[j, i] > 0 && _board[j, i] < 7)
                    {
                        // Only rows 0–2 can lose pieces. The bottom row keeps its track, and
                        // GridPos refuses drops there.
                        if (j < 3)
                        {
                            availBoard.Add(new Vector2(j, i));
                        }
                        tk2dBaseSprite tileSprite = tile.GetComponent<tk2dBaseSprite>();
                        tileSprite.SetSprite("track_0" + _board[j, i]);
                        tileSprite.SortingOrder = 10;
                        tk2dBaseSprite guideSprite = guide.GetComponent<tk2dBaseSprite>();
                        guideSprite.SetSprite("track_0" + _board[j, i] + "_guide");
                        guideSprite.SortingOrder = 5;
                    }
                    else if (_board[j, i] == 9)
                    {
                        GameObject toy = (GameObject)Instantiate( transform.Find("Game/Toy").gameObject );
                        toy.transform.position = new Vector2(BOARD_SX + i * BOARD_GAPX, BOARD_SY - j * BOARD_GAPY);
                        toy.transform.parent = transform.Find("Game/Toys").gameObject.transform;
                        int r = Random.Range(0, toyNums.Count);
                        int toyNum = (int)toyNums[r];
                        toyNums.RemoveAt(r);
                        tk2dBaseSprite toySprite = toy.GetComponent<tk2dBaseSprite>();
                        toySprite.SetSprite("toy_" + toyNum);
                        _toys.Add( toy.GetComponent<Toy>() );
                        tile.SetActive(false);
                        guide.SetActive(false);
                    }
                    else
                    {
                        tile.SetActive(false);
                        guide.SetActive(false);
                    }
                }
            }
            // The loop runs until enough pieces are gone, not on i. Each pick is removed from
            // availBoard, so a cell is never chosen twice, and is stored as (row, column) like av.
            for (int i = 0; _missingPieces.Count < _numMissing; i++)
            {
                int r = Random.Range(0, availBoard.Count);
                Vector2 av = (Vector2)availBoard[r];
                _missingPieces.Add(new Vector2(av.x,av.y));
                availBoard.RemoveAt(r);
                // Hiding only the tile leaves the guide visible as the gap's outline; PlaceItem
                // reactivates the tile when the right piece is dropped.
                _tiles[(int)av.x,(int)av.y].SetActive(false);
            }
        }

        /// <summary>
        /// Measures the zoom-adjusted screen, positions the carousel and its background, and fills
        /// it with six items. Item i has objectId i and objectRef track_0(i+1), and shows sprite
        /// carousel_track_0(i+1). So objectId + 1 equals the _board value of that track.
        /// </summary>
        void SetupCarousel()
        {
            _screenWidth = ZoomPoint( tk2dCamera.Instance.ScreenExtents.size.x );
            _screenHeight = ZoomPoint( tk2dCamera.Instance.ScreenExtents.size.y );

            _carousel = transform.Find("Game/Carousel").gameObject.GetComponent<SB_BaseCarousel>();
            _carouselContentHolder = transform.Find("Game/Carousel/Content").gameObject;

            tk2dBaseSprite tbs = transform.Find("Game/Carousel/CarouselBackground").gameObject.GetComponent<tk2dBaseSprite>();
            _carouselWidth = tbs.GetBounds().size.x;
            // Fixed carousel height used for all positions below.
            _carouselHeight = 100;

            float offset = _screenHeight - _carouselHeight;
            // Puts the background's centre half its width right of the left screen edge, so its
            // left edge meets the screen edge.
            float offsetX = (0 + (_carouselWidth / 2.0f)) - (_screenWidth / 2.0f);
            float offsetY = (0 + (_carouselHeight / 2.0f)) - (_screenHeight / 2.0f);

            // Worked example, assuming ZoomPoint leaves values unchanged and _screenHeight is 768:
            // _carouselTop = -384 + 100 = -284. The carousel then starts at -384 - 284 = -668,
            // below the screen, and UpdateReady later slides it up to -384 + 142 = -242.
            _carouselTop = 0-ZoomPoint(_screenHeight)/2.0f + _carouselHeight;

            _carousel.transform.position = new Vector3(_carousel.transform.position.x, 0-(_screenHeight / 2.0f) + _carouselTop, _carousel.transform.position.z);

            tbs.transform.position = new Vector3(offsetX, tbs.transform.position.y, tbs.transform.position.z);

            // With the same 768 example, offsetY is 50 - 384 = -334 and the y limit is -234. A
            // drag starts off the carousel only when the pointer is left of x = _screenWidth/2 -
            // 50 or above that y.
            _tickBounds = new Vector2(_screenWidth/2.0f - 50.0f, offsetY + _carouselHeight);

            // The carousel is disabled while it is cleared and refilled; Enable at the end turns
            // it back on.
            _carousel.PlaceAtXPos(0);
            _carousel.Disable();

            _carousel.ClearCarousel();

            GameObject carObject = transform.Find("Game/CarouselItem").gameObject;

            ArrayList itemArr = new ArrayList();
            List<GameObject> items = new List<GameObject>();
            for (int i = 0; i < 6; ++i)
            {
                GameObject item = (GameObject)GameObject.Instantiate(carObject);
                tk2dBaseSprite tb = item.GetComponent<tk2dBaseSprite>();
                SB_CarouselDataItem dataItem = item.GetComponent<SB_CarouselDataItem>();
                    
                string trackName = "track_0" + (i + 1);
                dataItem.objectRef = trackName;
                dataItem.objectId = i;
                tb.SetSprite("carousel_" + (trackName));

                items.Add(item);
            }

            _carousel.SetupItems(items);
            _carousel.Enable();
        }

        /// <summary>
        /// Restarts the idle countdown. Every voice method except PlayDecorateVO calls it, as do
        /// the input paths, so prompts come only after _maxIdle2 seconds without activity.
        /// </summary>
        void ResetIdle()
        {
            _idleCount2 = _maxIdle2;
        }

        /// <summary>
        /// Plays one of two narrator lines with equal chance.
        /// </summary>
        protected virtual void PlayDecorateVO()
        {
            int num = Random.Range(0, 2);

            switch (num)
            {
                case 0:
                    SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/Cake Badge/vo_cake_in_top_2", 1.0f);
                    break;
                case 1:
                    SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/Cake Badge/vo_cake_in_tapdecorate_2", 1.0f);
                    break;
            }
        }

        /// <summary>
        /// Plays the next prompt in a fixed order of seven and advances _idleNum2 modulo _idles, so
        /// after index 6 it returns to 0. Index 0 uses PlayVoice, index 1 uses PlayVoiceQueued and
        /// the rest use PlayVoiceIfNotPlaying.
        /// </summary>
        protected virtual void PlayIdleVO()
        {
            ResetIdle();
            if (_idleNum2 == 0)
            {
                SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_in_train", 1.0f);
            }
            else if (_idleNum2 == 1)
            {
                SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_toy_in_build", 1.0f);
            }
            else if (_idleNum2 == 2)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_fillgaps", 1.0f);
            }
            else if (_idleNum2 == 3)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_drag", 1.0f);
            }
            else if (_idleNum2 == 4)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_gaps", 1.0f);
            }
            else if (_idleNum2 == 5)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_help_drag", 1.0f);
            }
            else if (_idleNum2 == 6)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_help_match", 1.0f);
            }
            _idleNum2 = (_idleNum2 + 1) % _idles;
        }

        /// <summary>
        /// Picks one of 15 narrator lines, character lines or sound effects with equal chance, num
        /// being 0 to 14.
        /// </summary>
        protected void PlaySuccessVO()
        {
            ResetIdle();
            
            int num = Random.Range(0, 15);
            if (num == 0)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_thatsright", 1.0f);
            }
            else if (num == 1)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_yes", 1.0f);
            }
            else if (num == 2)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_complete", 1.0f);
            }
            else if (num == 3)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_fits", 1.0f);
            }
            else if (num == 4)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_gen_laugh1_02", 1.0f);
            }
            else if (num == 5)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_gen_woo_01", 1.0f);
            }
            else if (num == 6)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_gen_woohoo_01", 1.0f);
            }
            else if (num == 7)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_gen_yay_03", 1.0f);
            }
            else if (num == 8)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndCelebrate", 1.0f);
            }
            else if (num == 9)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndMutter1", 1.0f);
            }
            else if (num == 10)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack1", 1.0f);
            }
            else if (num == 11)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack2", 1.0f);
            }
            else if (num == 12)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack3", 1.0f);
            }
            else if (num == 13)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack4", 1.0f);
            }
            else if (num == 14)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack5", 1.0f);
            }
        }

        /// <summary>
        /// Picks one of four narrator lines with equal chance and restarts the idle countdown.
        /// </summary>
        protected void PlayWrongVO()
        {
            ResetIdle();

            int num = Random.Range(0, 4);
            if (num == 0)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_notquite", 1.0f);
            }
            else if (num == 1)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_dontthink", 1.0f);
            }
            else if (num == 2)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_different", 1.0f);
            }
            else if (num == 3)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_notthere", 1.0f);
            }
        }

        /// <summary>
        /// Clears the voice queue, plays one of two completion lines and queues one fixed line
        /// after it.
        /// </summary>
        protected void PlayCompleteVO()
        {
            SB_SoundManager.instance.ClearVOQueue();
            ResetIdle();

            int num = Random.Range(0, 2);
            if (num == 0)
            {
                SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_in_tracks", 1.0f);
            }
            else if (num == 1)
            {
                SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_in_finished", 1.0f);
            }
            SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Sarah/vo_toy_in_choo_01", 1.0f);
        }

        /// <summary>
        /// Counts collected toys, which already includes the one MoveTrain just marked, and picks
        /// lines by that count. The first and second toys each have their own pair of lines. From
        /// the third toy on, it rolls again and queues one of a third pair. The woosh and train
        /// sounds play in every case.
        /// </summary>
        protected void PlayPickupVO()
        {
            int collectedCount = 0;
            for (int i=0; i<_toys.Count; i++)
            {
                Toy toy = (Toy)_toys[i];
                if (toy.collected)
                {
                    collectedCount++;
                }
            }
            ResetIdle();
            int num2 = Random.Range(0, 2);
            if (collectedCount == 1)
            {
                if (num2 == 0)
                {
                    SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_gotone", 1.0f);
                }
                else if (num2 == 1)
                {
                    SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_onboard", 1.0f);
                }
            }
            else if (collectedCount == 2)
            {
                if (num2 == 0)
                {
                    SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_another", 1.0f);
                }
                else if (num2 == 1)
                {
                    SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_toy_in_good", 1.0f);
                }
            }
            else
            {
                num2 = Random.Range(0, 2);
                if (num2 == 0)
                {
                    SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_toy_in_dropoff", 1.0f);
                }
                else if (num2 == 1)
                {
                    SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_toy_in_finalstop", 1.0f);
                }
            }
            SB_SoundManager.instance.PlaySound("Audio/SFX/Games/General/SndWoosh", 0.6f);
            SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndTrain", 0.3f);
        }

        /// <summary>
        /// Queues one of two narrator lines at random.
        /// </summary>
        public void PlayDrawerVO()
        {
            ResetIdle();
            int num = Random.Range(0, 2);

            if (num == 0)
            {
                SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_toy_in_alldone", 1.0f);
            }
            else if (num == 1)
            {
                SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_toy_in_nice", 1.0f);
            }
        }

        /// <summary>
        /// Switching to GSTATE_CAROUSELON when the intro finishes makes UpdateReady slide the
        /// carousel up.
        /// </summary>
        protected override void UpdateIntroComplete ()
        {
            _gameState = GSTATE_CAROUSELON;
            base.UpdateIntroComplete ();
        }

        /// <summary>
        /// Per-frame driver. Tracks the mouse button, pauses the carousel while the game is paused
        /// or a popup is open, and otherwise runs the branch for _gameState. The idle countdown
        /// after the chain runs in every state, including while paused. It fires PlayIdleVO after
        /// _maxIdle2 seconds without input.
        /// </summary>
        protected override void UpdateReady() 
        {
            if (Input.GetMouseButtonDown(0))
            {
                _mouseDown = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                _mouseDown = false;
            }

            _carousel.Paused = false;
            // Paused is cleared every frame and set again only while the game is paused or a popup
            // shows; in that case no state branch runs.
            if (_userPausedGame || _popupManager.CurrentPopupObject != null)
            {
                _carousel.Paused = true;
            }
            else if (_gameState == GSTATE_DRAGGING)
            {
                DraggingState();
            }
            else if (_gameState == GSTATE_IDLE)
            {
                CheckForCarouselInput();
            }
            else if (_gameState == GSTATE_DRAWERS)
            {
                IntoDrawer();
            }
            else if (_gameState == GSTATE_CAROUSELOFF)
            {
                Debug.LogError(_carousel.transform.position.y + " " + (0 - (_screenHeight / 2.0f) + _carouselTop));
                // Slides the carousel down until it passes the off-screen position, so the last
                // step may go a little past it. StartTrain then changes state, so this branch
                // stops.
                if (_carousel.transform.position.y > 0 - (_screenHeight / 2.0f) + _carouselTop)
                {
                      _carousel.transform.position = new Vector3(_carousel.transform.position.x, _carousel.transform.position.y - (_carouselSpeed * Time.deltaTime), _carousel.transform.position.z);
                }
                else
                {
                    StartTrain();
                }
            }
            else if (_gameState == GSTATE_CAROUSELON)
            {
                // Slides the carousel up while the next step stays below the resting y. It then
                // snaps to that y exactly before enabling input and moving to GSTATE_IDLE.
                if (_carousel.transform.position.y + (_carouselSpeed * Time.deltaTime) < 0 - (_screenHeight / 2.0f) - (_carouselTop/2.0f))
                {
                    _carousel.transform.position = new Vector3(_carousel.transform.position.x, _carousel.transform.position.y + (_carouselSpeed * Time.deltaTime), _carousel.transform.position.z);
                }
                else
                {
                    _carousel.transform.position = new Vector3(_carousel.transform.position.x, 0 - (_screenHeight / 2.0f) - (_carouselTop/2.0f), _carousel.transform.position.z);
                    _carousel.Enable();
                    _carousel.SetupBounds();
                    _gameState = GSTATE_IDLE;
                }
            }
            else if (_gameState == GSTATE_TRAIN)
            {
                // The distance left across the current tile drops by _trainSpeed per second.
                // Clamping at 0 makes pc exactly 1 in MoveTrain, so the cell-change branch fires
                // on an exact boundary. For example, 68 remaining at 120 units/s and 1/60 s per
                // frame leaves 66; pc = 66/68 ≈ 0.97 and progress is about 0.03.
                _trainTileDist -= Time.deltaTime*_trainSpeed;
                if (_trainTileDist <= 0)
                {
                    _trainTileDist = 0;
                }
                float pc = _trainTileDist/_trainTileMaxDist;
                MoveTrain(pc);
            }
            else if (_gameState == GSTATE_ENDANIM)
            {
            }
            // Holding the button keeps postponing idle prompts.
            if (_mouseDown)
            {
                ResetIdle();
            }
            _idleCount2 -= Time.deltaTime;
            if (_idleCount2 <= 0)
            {
                _idleCount2 = _maxIdle2;
                PlayIdleVO();
            }

		}

        /// <summary>
        /// Starts the last car's Item Walk animation and enters GSTATE_TRAIN; MoveTrain switches
        /// the animation to Idle when the train stops.
        /// </summary>
        private void StartTrain()
        {
            GameObject trainLastItem = ((GameObject)_train[_train.Count-1]).transform.Find("Item").gameObject;
            tk2dSpriteAnimator texTrainItemAnims = trainLastItem.GetComponent<tk2dSpriteAnimator>();
            texTrainItemAnims.Play("Walk");
            _gameState = GSTATE_TRAIN;
            SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndTrain", 0.3f);
        }

        protected override void OnBtnHandler(SB_Button btn, string eventType) 
        {
            base.OnBtnHandler (btn, eventType);

			if (eventType == "MouseUp")
			{
			}
		}

        /// <summary>
        /// Packs the skill level and game id under the same keys Start reads.
        /// </summary>
        private KeyValueObject GetKeyValueObject()
        {
            KeyValueObject obj = new KeyValueObject();

            obj.SetKeyValue("skillLevel", _skillLevel);
            obj.SetKeyValue("gameId", _gameId);

            return obj;
        }

        /// <summary>
        /// On "gatingSuccess" the current settings are stored in USER_SCENE_CONFIG_OBJECT. The next
        /// time this class's Start runs, it moves them into SCENE_CONFIG_OBJECT and reads them
        /// back. Every event then goes to the base handler.
        /// </summary>
        protected override void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
        {
            switch (eventType)
            {
                case "gatingSuccess":
                    GameConfig.USER_SCENE_CONFIG_OBJECT = GetKeyValueObject();
                    break;
            }

            base.HandleOnPopupEvent(popup, eventType);
        }

        protected virtual void TickPress()
        {

        }

        private GameObject GetItemAtPosition(Vector3 mousepos)
        {
            return null;
        }
        
        /// <summary>
        /// Enters GSTATE_DRAGGING and disables the carousel while dragging. The drag object shows
        /// the full track sprite from objectRef, not the carousel_ sprite, at sorting order 25,
        /// above the board tiles at 10.
        /// </summary>
        private void StartDrag()
        {
            _gameState = GSTATE_DRAGGING;
            _carousel.Disable();
            SB_CarouselDataItem item = _dragItem.GetComponent<SB_CarouselDataItem>();
            _dragItem.transform.localScale = new Vector2(ITEM_SCALE, ITEM_SCALE);
            tk2dBaseSprite tb = _dragItem.GetComponent<tk2dBaseSprite>();
            tb.SetSprite(item.objectRef as string);
            tb.SortingOrder = 25;
            
            _dragItem.transform.localScale = new Vector3(1,1,1);
            SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndSwitch2", 1.0f);
        }

        /// <summary>
        /// Returns to GSTATE_IDLE only if still dragging, so it does not undo the
        /// GSTATE_CAROUSELOFF that PlaceItem sets when the last piece lands. The carousel is
        /// enabled either way.
        /// </summary>
        private void StopDrag()
        {
            if (_gameState == GSTATE_DRAGGING)
            {
                _gameState = GSTATE_IDLE;
            }
            _carousel.Enable();
        }

        private void ReOrderPlacedItemsZIndex()
        {
            int len = _placedItems.Count;
        }

        /// <summary>
        /// Called in GSTATE_IDLE and offers two ways to place a piece. Releasing the button off the
        /// carousel while an item is selected creates a piece at the pointer and places it at once.
        /// Pressing, then moving the pointer out of the carousel, starts a drag that DraggingState
        /// handles.
        /// </summary>
        private void CheckForCarouselInput()
        {
            // World-space pointer position from the main camera.
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (Input.GetMouseButtonDown(0))
            {
                _mouseDown = true;
                ResetIdle();
            }

            if (Input.GetMouseButtonUp(0))
            {
                _mouseDown = false;
                ResetIdle();
                if (!_carousel.IsInCarousel(mousePos))
                {

                    SB_CarouselDataItem item = _carousel.GetSelected();

                    if (item != null)
                    {
                        // Tap placement: the piece is created at the pointer and judged
                        // immediately, without entering GSTATE_DRAGGING.
                        _dragItem = AddDragItem(item.item, mousePos);
                        SB_CarouselDataItem dataItem = _dragItem.GetComponent<SB_CarouselDataItem>();
                        dataItem.objectId = item.objectId;
                        _dragItem.transform.position = new Vector3(mousePos.x, mousePos.y, -1);
                        PlaceItem(_dragItem);
                        StopDrag();
                        
                        _carousel.UnselectItem();
                    }
                }
            }

            if (_mouseDown)
            {
                ResetIdle();
                // _inCarousel still holds last frame's value, so this detects the pointer leaving
                // the carousel on this frame.
                if (_inCarousel && !_carousel.IsInCarousel(mousePos))
                {
                    // Excludes the area that is both right of _tickBounds.x and below
                    // _tickBounds.y.
                    if (mousePos.x < _tickBounds.x || mousePos.y > _tickBounds.y)
                    {
                       
                        SB_CarouselDataItem item = _carousel.GetSelected();
                        if (item != null)
                        {
                            // Drag path: _dragOffset is zero, so the piece centres on the pointer.
                            _dragItem = AddDragItem(item.item, mousePos);
                            StartDrag();
                            _dragOffset = new Vector2(0.0f, 0.0f);
                        }
                    }
                }
                else if (!_carousel.IsInCarousel(mousePos))
                {
                    GameObject itemObj = GetItemAtPosition(mousePos);
                    if (itemObj != null)
                    {
                        _placedItems.Remove(itemObj);
                        _dragItem = itemObj;
                        StartDrag();
                        _dragOffset = new Vector2(mousePos.x - itemObj.transform.position.x, mousePos.y - itemObj.transform.position.y);
                    }
                }
            }
            
            // Updated last so the next call can compare against this frame.
            _inCarousel = _carousel.IsInCarousel(mousePos);
        }

        /// <summary>
        /// Keeps the dragged object under the pointer at z = -1, less _dragOffset, and drops it
        /// with PlaceItem when the button is released. If there is no drag object, the state
        /// returns to GSTATE_IDLE.
        /// </summary>
        private void DraggingState()
        {
            if (_dragItem != null)
            {
                Vector3 z = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                z = new Vector3(z.x-_dragOffset.x, z.y-_dragOffset.y, z.z);
                _dragItem.transform.position = new Vector3(z.x, z.y, -1);
                if (Input.GetMouseButtonUp(0))
                {
                    _mouseDown = false;
                    PlaceItem(_dragItem);
                    StopDrag();
                }
            }
            else
            {
                _gameState = GSTATE_IDLE;
            }
            ResetIdle();
        }

        /// <summary>
        /// Removes the list entry before destroying the object.
        /// </summary>
        private void RemovePlacedItemAt(int num)
        {
            GameObject go = (GameObject)_placedItems[num];
            _placedItems.RemoveAt(num);
            Destroy(go);
        }

        /// <summary>
        /// Cubic Bezier by repeated linear interpolation: three lerps between p0, c0, c1 and p1,
        /// two between those results, and one final lerp. fraction 0 gives p0 and 1 gives p1. At
        /// 0.5 with p0 (0,0), c0 (0,1), c1 (1,1) and p1 (1,0), the result is (0.5, 0.75).
        /// </summary>
        public Vector2 BezierInterpolate(Vector2 p0, Vector2 p1, Vector2 c0, Vector2 c1, float fraction)
        {
            Vector2 p0c0 = Vector2.Lerp(p0, c0, fraction);
            Vector2 c0c1 = Vector2.Lerp(c0, c1, fraction);
            Vector2 c1p1 = Vector2.Lerp(c1, p1, fraction);

            Vector2 av = Vector2.Lerp(p0c0, c0c1, fraction);
            Vector2 bv = Vector2.Lerp(c0c1, c1p1, fraction);

            return Vector2.Lerp(av, bv, fraction);
        }

        /// <summary>
        /// Maps a world point to a board cell as (column, row), or (-1, -1) off the board. Adding
        /// half a gap makes truncation pick the nearest column. For rows, subtracting half a gap
        /// gives 0, -1 or -2 after truncation, which is negated into rows 0–2. For example, y = 36
        /// gives (36 - 104 - 34) / 68 = -1.5, truncated to -1, so row 1. Casting truncates toward
        /// zero, so quotients between -1 and 0 also give 0. Row 3 (j = -3) is refused.
        /// </summary>
        private Vector2 GridPos(Vector3 mpos)
        {
            int i = (int)((mpos.x - BOARD_SX+(BOARD_GAPX/2.0f)) / BOARD_GAPX);
            int j = (int)((mpos.y - BOARD_SY-(BOARD_GAPY/2.0f)) / BOARD_GAPY);
            Debug.LogError(mpos.y + " " + BOARD_SY + " " + BOARD_GAPY + " " + j);
            if (i < 0)
            {
                return new Vector2(-1,-1);
            }
            if (i > 6)
            {
                return new Vector2(-1,-1);
            }
            if (j > 0)
            {
                return new Vector2(-1,-1);
            }
            if (j < -2)
            {
                return new Vector2(-1,-1);
            }
            return new Vector2(i, j * -1);
        }
        /// <summary>
        /// Judges a dropped piece. The drop is correct only if objectId + 1 matches the board value
        /// under it and that cell is still in _missingPieces; a matching shape on an already-filled
        /// cell counts as wrong. The dropped object is always destroyed, because the board's own
        /// tile is what gets shown. The last missing piece starts the end sequence through
        /// PlayEndAnim.
        /// </summary>
        private void PlaceItem(GameObject obj, bool loading = false)
        {
            SB_CarouselDataItem item = obj.GetComponent<SB_CarouselDataItem>();
            bool correct = false;

            Vector2 gridPos = GridPos(obj.transform.position);
            if (gridPos.x >= 0)
            {
                // The tile is reactivated whenever the shape matches, even if the cell was never
                // missing; in that case it was already active.
                if ((item.objectId+1) == _board[(int)gridPos.y,(int)gridPos.x])
                {
                    _tiles[(int)gridPos.y,(int)gridPos.x].SetActive(true);
                    for (int i=0; i<_missingPieces.Count; i++)
                    {
                        Vector2 miss = (Vector2)_missingPieces[i];
                        // Entries are (row, column) while gridPos is (column, row), hence the
                        // crossed comparison. i-- keeps the loop on the element that moved into
                        // slot i.
                        if (miss.x == gridPos.y && miss.y == gridPos.x)
                        {
                            _missingPieces.RemoveAt(i);
                            i--;
                            correct = true;
                            SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndSwitch1", 1.0f);
                        }
                    }
                }
            }
            if (!correct)
            {
                PlayWrongVO();
                SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndSwitch2", 1.0f);
            }
            _carousel.UnselectItem();
            Destroy(obj);
            ReOrderPlacedItemsZIndex();
            // Success and completion lines are exclusive: the drop that empties the list plays
            // PlayCompleteVO instead of PlaySuccessVO.
            if (_missingPieces.Count <= 0)
            {
                PlayEndAnim();
                PlayCompleteVO();
            }
            else if (correct)
            {
                PlaySuccessVO();
            }
        }

        /// <summary>
        /// Disables the carousel and enters GSTATE_CAROUSELOFF, from which UpdateReady slides the
        /// carousel away and starts the train.
        /// </summary>
        private void PlayEndAnim()
        {
            _carousel.Disable();
            _gameState = GSTATE_CAROUSELOFF;
        }

        private void RemoveItem(GameObject obj){
        }

        /// <summary>
        /// Builds a new drag object from the carousel item's sprite name and objectId through
        /// CreateNewDragItem.
        /// </summary>
        private GameObject AddDragItem(GameObject g, Vector3 pos)
        {
            SB_CarouselDataItem aItem = g.GetComponent<SB_CarouselDataItem>();
            string spriteName = aItem.objectRef as string;
            int section = -1;

            object data = aItem.data;
            if (data != null)
            {
                section = (int)data;
            }
            return CreateNewDragItem(spriteName, aItem.objectId);
        }

        /// <summary>
        /// Clones the Game/DragItem template, stores spriteName in objectRef and type in both
        /// objectId and data, and draws the clone at sorting order 200.
        /// </summary>
        private GameObject CreateNewDragItem(string spriteName, int type = 1)
        {
            GameObject go = (GameObject)GameObject.Instantiate(transform.Find("Game/DragItem").gameObject);
            SB_CarouselDataItem dataItem = go.GetComponent<SB_CarouselDataItem>();
            dataItem.objectRef = spriteName;
            dataItem.objectId = type;
            tk2dBaseSprite tb = go.GetComponent<tk2dBaseSprite>();
            tb.SetSprite(spriteName);
            go.transform.localScale = new Vector3(1, 1, 1);
            tb.SortingOrder = 200;

            go.GetComponent<SB_CarouselDataItem>().objectRef = spriteName;
            go.GetComponent<SB_CarouselDataItem>().data = type;
            return go; 
        }

        /// <summary>
        /// Marks the game over and plays the outro named by GAME_ORDER[_gameId] plus "Outro",
        /// passing the game id and skill level on.
        /// </summary>
        private void EndGame()
        {
            GameOver();
            KeyValueObject outroKeyValues = new KeyValueObject();
            outroKeyValues.SetKeyValue("gameId", _gameId);
            outroKeyValues.SetKeyValue("skillLevel", _skillLevel);
            
            PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId]+"Outro", "Outro", outroKeyValues);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Queues a narrator line from the Cake Badge folder by file name.
        /// </summary>
        public void PlayVO(string name1)
        {
            SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/Cake Badge/"+name1, 1.0f);
        }
    }
}
