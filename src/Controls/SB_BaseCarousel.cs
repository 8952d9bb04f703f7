using UnityEngine;
using System.Collections.Generic;

namespace ValnoNor.Controls
{
	/// <summary>
	/// A strip of items along the bottom of the screen that scrolls sideways when dragged, where they don't all
	/// fit. A press on an item selects it (a locked one can't be taken); a press let go without dragging taps it.
	/// The carousel's BoxCollider2D is the area it takes presses in.
	/// </summary>
	public class SB_BaseCarousel : MonoBehaviour
	{
		private const float DRAG_THRESHOLD = 10f;
		private const float ITEM_GAP = 20f;

		public RectOffset carouselOffsets = new RectOffset();
		public bool Paused = false;

		private Transform _content;
		private List<GameObject> _items = new List<GameObject>();
		private bool _enabled = true;
		private float _minX;
		private float _maxX;
		private float _bottomOffset = float.NaN;

		private bool _pressed = false;
		private bool _dragged = false;
		private Vector3 _pressPoint;
		private Vector3 _lastPoint;
		private SB_CarouselDataItem _selected;

		private float _scrollFrom;
		private float _scrollTo;
		private float _scrollTime;
		private float _scrollDuration;

		void Awake()
		{
			_content = new GameObject("Items").transform;
			_content.parent = transform;
			_content.localPosition = Vector3.zero;
		}

		public void SetupItems(List<GameObject> items)
		{
			ClearCarousel();
			_items = new List<GameObject>(items);
			float x = LeftEdge() + carouselOffsets.left;
			foreach (GameObject item in _items)
			{
				float width = Width(item);
				item.transform.parent = _content;
				item.transform.localPosition = new Vector3(x + width / 2, 0, 0);
				item.SetActive(true);
				x += width + ITEM_GAP;
				SB_CarouselDataItem data = item.GetComponent<SB_CarouselDataItem>();
				if (data != null) data.item = item;
			}
			if (!float.IsNaN(_bottomOffset)) LockItemsToBottom(_bottomOffset);
			SetupBounds();
		}

		public void ClearCarousel()
		{
			foreach (GameObject item in _items)
			{
				if (item != null) Destroy(item);
			}
			_items.Clear();
			_selected = null;
		}

		/// <summary>
		/// The scroll limits, from the items and the width of the screen.
		/// </summary>
		public void SetupBounds()
		{
			float contentWidth = carouselOffsets.left + carouselOffsets.right;
			foreach (GameObject item in _items) contentWidth += Width(item) + ITEM_GAP;
			float visible = -2 * LeftEdge();
			_maxX = 0;
			_minX = Mathf.Min(0, visible - contentWidth);
			SetX(_content.localPosition.x);
		}

		/// <summary>
		/// Lines the items' bottom edges up at that height above the carousel's bottom edge.
		/// </summary>
		public void LockItemsToBottom(float offset)
		{
			_bottomOffset = offset;
			BoxCollider2D area = GetComponent<BoxCollider2D>();
			float bottom = area != null ? area.offset.y - area.size.y / 2 : 0;
			foreach (GameObject item in _items)
			{
				Vector3 p = item.transform.localPosition;
				item.transform.localPosition = new Vector3(p.x, bottom + offset + Height(item) / 2, p.z);
			}
		}

		public void Disable()
		{
			_enabled = false;
			_pressed = false;
		}

		public void Enable()
		{
			_enabled = true;
		}

		/// <summary>
		/// Puts the item at that index in the middle of the screen, as far as the strip goes.
		/// </summary>
		public void PlaceAtPoint(int index)
		{
			_scrollDuration = 0;
			SetX(PointX(index));
		}

		public void PlaceAtXPos(float x)
		{
			_scrollDuration = 0;
			SetX(x);
		}

		/// <summary>
		/// Scrolls to the item at that index over that many seconds.
		/// </summary>
		public void ScrollToPoint(int index, float seconds)
		{
			_scrollFrom = _content.localPosition.x;
			_scrollTo = PointX(index);
			_scrollTime = 0;
			_scrollDuration = seconds;
		}

		public bool IsInCarousel(Vector3 worldPos)
		{
			Collider2D area = GetComponent<Collider2D>();
			return area != null && area.OverlapPoint(worldPos);
		}

		/// <summary>
		/// The item pressed (also once the press has left the strip), or the one last tapped, if it may be taken;
		/// it stays selected until unselected or the next press.
		/// </summary>
		public SB_CarouselDataItem GetSelected()
		{
			if (_selected == null && _enabled && !Paused && Input.GetMouseButton(0) && !_dragged)
			{
				SB_CarouselDataItem item = ItemAt(_pressed ? _pressPoint : MouseWorld());
				if (item != null && !item.locked) _selected = item;
			}
			return _selected;
		}

		public void UnselectItem()
		{
			_selected = null;
		}

		/// <summary>
		/// The item under a press let go this frame without dragging the strip.
		/// </summary>
		public SB_CarouselDataItem GetTapped()
		{
			if (!_enabled || Paused || !Input.GetMouseButtonUp(0) || _dragged) return null;
			return ItemAt(MouseWorld());
		}

		/// <summary>
		/// Shows again an item that was taken out.
		/// </summary>
		public void ReturnItem(int objectId)
		{
			foreach (GameObject item in _items)
			{
				SB_CarouselDataItem data = item.GetComponent<SB_CarouselDataItem>();
				if (data != null && data.objectId == objectId) item.SetActive(true);
			}
		}

		void Update()
		{
			if (_scrollDuration > 0)
			{
				_scrollTime += Time.deltaTime;
				SetX(Mathf.Lerp(_scrollFrom, _scrollTo, _scrollTime / _scrollDuration));
				if (_scrollTime >= _scrollDuration) _scrollDuration = 0;
			}

			if (!_enabled || Paused)
			{
				_pressed = false;
				return;
			}

			Vector3 mouse = MouseWorld();
			if (Input.GetMouseButtonDown(0) && IsInCarousel(mouse))
			{
				_pressed = true;
				_dragged = false;
				_selected = null;
				_pressPoint = mouse;
				_lastPoint = mouse;
			}
			else if (_pressed && Input.GetMouseButton(0))
			{
				if (!_dragged && _selected == null && _minX < _maxX && Mathf.Abs(mouse.x - _pressPoint.x) > DRAG_THRESHOLD)
				{
					_dragged = true;
				}
				if (_dragged)
				{
					_scrollDuration = 0;
					SetX(_content.localPosition.x + mouse.x - _lastPoint.x);
				}
				_lastPoint = mouse;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				if (_pressed && !_dragged)
				{
					SB_CarouselDataItem item = ItemAt(mouse);
					_selected = item != null && !item.locked ? item : null;
				}
				_pressed = false;
				_dragged = false;
			}
		}

		private SB_CarouselDataItem ItemAt(Vector3 worldPos)
		{
			if (!IsInCarousel(worldPos)) return null;
			foreach (GameObject item in _items)
			{
				if (item == null || !item.activeInHierarchy) continue;
				Bounds b = Bounds(item);
				if (Mathf.Abs(worldPos.x - b.center.x) <= b.extents.x) return item.GetComponent<SB_CarouselDataItem>();
			}
			return null;
		}

		private float PointX(int index)
		{
			if (index < 0 || index >= _items.Count) return _content.localPosition.x;
			return -_items[index].transform.localPosition.x;
		}

		private void SetX(float x)
		{
			Vector3 p = _content.localPosition;
			_content.localPosition = new Vector3(Mathf.Clamp(x, _minX, _maxX), p.y, p.z);
		}

		private float LeftEdge()
		{
			return -tk2dCamera.Instance.ScreenExtents.width / 2;
		}

		private Vector3 MouseWorld()
		{
			return Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}

		private static Bounds Bounds(GameObject item)
		{
			Collider2D area = item.GetComponent<Collider2D>();
			if (area != null) return area.bounds;
			tk2dBaseSprite sprite = item.GetComponent<tk2dBaseSprite>();
			return sprite != null ? sprite.GetBounds() : new Bounds(item.transform.position, new Vector3(100, 100, 0));
		}

		private static float Width(GameObject item)
		{
			return Bounds(item).size.x;
		}

		private static float Height(GameObject item)
		{
			return Bounds(item).size.y;
		}
	}
}
