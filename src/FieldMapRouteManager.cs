/*
 * Builds an undirected graph of locations from the children of a route root and turns it into
 * walking waypoints between two locations. Create parses each child's name after its first
 * character into from and to numbers, and keeps the child's own children as ordered points.
 * GetRoute runs a breadth-first search over the routes. It then emits each route's points,
 * reversed when a route is walked backwards, followed by the location reached. All points are
 * converted to local positions under the destination location's parent.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// 拠点と拠点をつなぐ道(ルート)を管理するクラス.
/// マップモデルの "route" の子が1本の道で、名前は先頭1文字のあとに "拠点A_拠点B"(例 "r20001_20002").
/// 道の子は拠点Aから拠点Bへ順に通る地点. 道が1本も無いマップでは拠点へまっすぐ歩く.
/// </summary>
public class FieldMapRouteManager : SingletonBehaviour<FieldMapRouteManager>
{
	/// <summary>
	/// 通る地点.
	/// </summary>
	public class LinkInfo
	{
		public int LocationNo = 0;				// この地点に着いた時にいる拠点
		public Vector3 position = Vector3.zero;	// 地点(プレイヤーと同じ親からの位置)
	}

	/// <summary>
	/// 道.
	/// </summary>
	private class Route
	{
		public int From;
		public int To;
		public List<Transform> Points = new List<Transform>();	// From から To へ順に通る地点
	}

	/// <summary>
	/// Cleared and rebuilt by Create; empty means the player walks straight to locations.
	/// </summary>
	private List<Route> routeList = new List<Route>();

	/// <summary>
	/// 道の情報を作る.
	/// </summary>
	public void Create(GameObject _routeRoot)
	{
		// Clears even when the root is null, so that map falls back to straight walking.
		ClearLinkInfo();
		if (_routeRoot == null)
		{
			return;
		}

		foreach (Transform child in _routeRoot.transform)
		{
			string name = child.name;
			if (name.Length < 2)
			{
				continue;
			}
			// For example, "r20001_20002" becomes "20001_20002", giving from 20001 and to 20002.
			// Segments after the second are ignored.
			string[] nums = name.Substring(1).Split('_');
			int from;
			int to;
			// Names without two integer parts are skipped rather than failing the build.
			if (nums.Length < 2 || !int.TryParse(nums[0], out from) || !int.TryParse(nums[1], out to))
			{
				continue;
			}

			Route route = new Route();
			route.From = from;
			route.To = to;
			foreach (Transform point in child)
			{
				route.Points.Add(point);
			}
			routeList.Add(route);
		}
	}

	/// <summary>
	/// 道の情報を消す.
	/// </summary>
	public void ClearLinkInfo()
	{
		routeList.Clear();
	}

	/// <summary>
	/// _fromLocationNo から _toLocationNo への道順を _linkList に入れる. 最後の地点が目的の拠点.
	/// 道がつながっていなければ何も入れない.
	/// </summary>
	public void GetRoute(int _fromLocationNo, int _toLocationNo, List<FieldMapRouteManager.LinkInfo> _linkList)
	{
		LocationAgent locationAgent = SingletonBehaviour<LocationAgent>.Instance;
		if (locationAgent == null)
		{
			return;
		}
		Location toLocation = locationAgent.Get(_toLocationNo);
		if (toLocation == null || toLocation.RootObject == null)
		{
			return;
		}
		// Every waypoint is made relative to the destination's parent.
		Transform parent = toLocation.RootObject.transform.parent;

		// 道の無いマップでは目的の拠点へまっすぐ歩く.
		if (routeList.Count <= 0)
		{
			_linkList.Add(makeLink(_toLocationNo, toLocation.RootObject.transform.position, parent));
			return;
		}

		if (_fromLocationNo == _toLocationNo)
		{
			_linkList.Add(makeLink(_toLocationNo, toLocation.RootObject.transform.position, parent));
			return;
		}

		// 拠点を節とした幅優先探索で、通る拠点の少ない道順を探す.
		Dictionary<int, Route> cameBy = new Dictionary<int, Route>();
		// cameFrom also serves as the visited set. Mapping the start to itself ends the backward
		// walk.
		Dictionary<int, int> cameFrom = new Dictionary<int, int>();
		Queue<int> queue = new Queue<int>();
		queue.Enqueue(_fromLocationNo);
		cameFrom[_fromLocationNo] = _fromLocationNo;
		// Stops as soon as the destination is reached. Breadth-first order gives a path through
		// the fewest routes.
		while (queue.Count > 0 && !cameFrom.ContainsKey(_toLocationNo))
		{
			int now = queue.Dequeue();
			foreach (Route route in routeList)
			{
				int next;
				if (route.From == now) { next = route.To; }
				else if (route.To == now) { next = route.From; }
				else { continue; }
				// Routes are followed in both directions, so either end can lead to the other.
				if (cameFrom.ContainsKey(next))
				{
					continue;
				}
				cameFrom[next] = now;
				cameBy[next] = route;
				queue.Enqueue(next);
			}
		}
		if (!cameFrom.ContainsKey(_toLocationNo))
		{
			// When the destination cannot be reached, the list is left untouched.
			return;
		}

		List<int> path = new List<int>();
		// Walks back from the destination, inserting at the front. For routes 1-2 and 2-3 from 1
		// to 3: cameFrom[3]=2 and cameFrom[2]=1, so the path is [2, 3].
		for (int no = _toLocationNo; no != _fromLocationNo; no = cameFrom[no])
		{
			path.Insert(0, no);
		}

		int prev = _fromLocationNo;
		foreach (int no in path)
		{
			Route route = cameBy[no];
			List<Transform> points = new List<Transform>(route.Points);
			// Points are stored from From to To, so a route entered from its To end is walked on a
			// reversed copy.
			if (route.From != prev)
			{
				points.Reverse();
			}
			foreach (Transform point in points)
			{
				if (point == null)
				{
					continue;
				}
				// Points along the way carry the location just left.
				_linkList.Add(makeLink(prev, point.position, parent));
			}
			Location location = locationAgent.Get(no);
			if (location != null && location.RootObject != null)
			{
				// The location's own position is the final point of each leg and carries the
				// location reached.
				_linkList.Add(makeLink(no, location.RootObject.transform.position, parent));
			}
			prev = no;
		}
	}

	/// <summary>
	/// ワールド座標の地点を、プレイヤーと同じ親からの位置にする.
	/// </summary>
	private LinkInfo makeLink(int _locationNo, Vector3 _worldPosition, Transform _parent)
	{
		LinkInfo info = new LinkInfo();
		info.LocationNo = _locationNo;
		// InverseTransformPoint turns the world position into a position local to the parent.
		info.position = (_parent != null) ? _parent.InverseTransformPoint(_worldPosition) : _worldPosition;
		return info;
	}
}
