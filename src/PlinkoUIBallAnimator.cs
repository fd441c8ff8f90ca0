/*
 * Animates a UI ball from a spawn point to a chosen slot along a route that keeps clear of every
 * peg. PlayToSlot runs the stages in a fixed order. It checks the references, turns each peg under
 * pegContainer into a circle padded by the ball radius, and builds a blocked/free grid over
 * boardArea. It then runs an 8-direction A* search, joins the exact start and target to the grid
 * route, and straightens the route. Finally it re-checks every segment and plays the result as a
 * DOTween sequence. All geometry is done in boardArea's local space and converted to the ball
 * parent's space only for tweening.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PlinkoUIBallAnimator : MonoBehaviour
{
    [Header("UI References")]
    public RectTransform boardArea;
    public RectTransform pegContainer;

    // Exactly 14 slot RectTransforms.
    public RectTransform[] slots = new RectTransform[14];
    public RectTransform spawnPoint;
    public RectTransform ball;

    [Header("Pathfinding")]
    [Min(2f)]
    public float gridCellSize = 6f;

    [Min(0f)]
    public float clearancePadding = 2f;

    [Min(0.01f)]
    public float rowMoveDuration = 0.12f;

    [Min(0.01f)]
    public float finalMoveDuration = 0.25f;

    [Header("Animation")]
    public Ease movementEase = Ease.Linear;

    /// <summary>
    /// Set true when a sequence starts and false on completion or kill. PlayToSlot refuses to start
    /// while it is true.
    /// </summary>
    public bool IsAnimating { get; private set; }

    private Sequence activeSequence;
    /// <summary>
    /// Per-node A* state, reallocated on every BuildGrid call so no search data carries over
    /// between plays.
    /// </summary>
    private bool[,] blocked;
    private int[,] gScore;
    private int[,] parentX;
    private int[,] parentY;
    private bool[,] closed;
    private int gridWidth;
    private int gridHeight;
    /// <summary>
    /// Board-local position of grid node (0,0): the board's lower-left corner inset by the ball
    /// radius.
    /// </summary>
    private float left, bottom;
    /// <summary>
    /// Peg keep-out circles in board space, rebuilt on each play. Both point tests and segment
    /// tests read them, so BuildObstacles must run first.
    /// </summary>
    private readonly List<CircleObstacle> obstacles = new List<CircleObstacle>();

    private struct CircleObstacle
    {
        public Vector2 center;
        public float radius;

        public CircleObstacle(Vector2 center, float radius)
        {
            this.center = center;
            this.radius = radius;
        }
    }

    private struct GridNode
    {
        public int x;
        public int y;

        public GridNode(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    // Call this after your server has decided slotIndex.
    public bool PlayToSlot(int winningSlotIndex)
    {
        if (IsAnimating)
        {
            Debug.LogWarning("Plinko animation is already running.");
            return false;
        }

        if (!ValidateReferences(winningSlotIndex))
            return false;

        // Obstacles must exist before PointBlocked below, which tests against this list.
        if (!BuildObstacles())
            return false;

        Vector2 startPoint = WorldToBoard(spawnPoint.position);
        Vector2 target = WorldToBoard(slots[winningSlotIndex].position);

        if (!InsideBoard(startPoint) || !InsideBoard(target))
        {
            Debug.LogError("Spawn point or target slot is outside BoardArea.");
            return false;
        }

        // Rejects endpoints inside a padded peg circle, since no safe segment could start or end
        // there.
        if (PointBlocked(startPoint) || PointBlocked(target))
        {
            Debug.LogError("Spawn point or target is too close to a peg. Adjust the layout or object sizes.");
            return false;
        }

        if (!BuildGrid())
            return false;

        List<Vector2> path = FindPath(startPoint, target);

        if (path == null || path.Count == 0)
        {
            Debug.LogError("No safe path found. Reduce the grid cell size, adjust the board, or increase the gaps between pegs.");
            return false;
        }

        // Every segment is checked again against the un-inflated obstacle circles, so a route
        // accepted by the grid still has to pass the continuous test.
        if (!ValidatePath(path))
        {
            Debug.LogError("Path failed the continuous clearance check. Try a smaller grid cell size or a wider peg layout.");
            return false;
        }

        // The old sequence is killed before IsAnimating is set, so its OnKill callback cannot
        // clear the flag for the new run.
        activeSequence?.Kill();
        activeSequence = DOTween.Sequence();
        IsAnimating = true;

        // Places the ball at path[0], which is the exact start point inserted by ReconstructPath,
        // so the loop tweens from index 1.
        ball.anchoredPosition = BoardToBallParent(startPoint);

        for (int i = 1; i < path.Count; i++)
        {
            Vector2 anchored = BoardToBallParent(path[i]);
            float time = i == path.Count - 1 ? finalMoveDuration : rowMoveDuration;

            activeSequence.Append(
                ball.DOAnchorPos(anchored, time)
                    .SetEase(movementEase)
            );
        }

        // Computed straight from world space, so the final snap lands on the slot's exact position
        // even if the board round trip adds small float error.
        Vector2 exactTarget = WorldToBallParent(slots[winningSlotIndex].position);

        activeSequence.OnComplete(() =>
        {
            ball.anchoredPosition = exactTarget;
            IsAnimating = false;
            Debug.Log("Ball landed in server-selected slot " + winningSlotIndex);
        });

        // Clears the flag when the sequence is killed before completing, for example by OnDisable
        // or by a later PlayToSlot.
        activeSequence.OnKill(() =>
        {
            IsAnimating = false;
        });

        return true;
    }

    /// <summary>
    /// Checks run in order and the first failure logs and returns false. slotIndex is checked only
    /// after every slot entry is known to be non-null.
    /// </summary>
    private bool ValidateReferences(int slotIndex)
    {
        if (boardArea == null || pegContainer == null || spawnPoint == null || ball == null)
        {
            Debug.LogError("Assign BoardArea, PegContainer, SpawnPoint and Ball.");
            return false;
        }

        if (slots == null || slots.Length != 14)
        {
            Debug.LogError("Exactly 14 slots are required.");
            return false;
        }

        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == null)
            {
                Debug.LogError("Slot " + i + " is not assigned.");
                return false;
            }
        }

        if (slotIndex < 0 || slotIndex >= slots.Length)
        {
            Debug.LogError("Slot index must be between 0 and 13.");
            return false;
        }

        if (ball.parent == null)
        {
            Debug.LogError("Ball must have a RectTransform parent.");
            return false;
        }

        // Repeats the Inspector minimum because the field can also be set from code.
        if (gridCellSize < 2f)
        {
            Debug.LogError("Grid Cell Size must be at least 2.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Converts a world position into boardArea's local space. All pathfinding coordinates live in
    /// this space.
    /// </summary>
    private Vector2 WorldToBoard(Vector3 worldPosition)
    {
        Vector3 local = boardArea.InverseTransformPoint(worldPosition);
        return new Vector2(local.x, local.y);
    }

    /// <summary>
    /// Goes through world space because the ball's parent need not be boardArea. The result is used
    /// as anchoredPosition for the tween.
    /// </summary>
    private Vector2 BoardToBallParent(Vector2 boardPoint)
    {
        Vector3 world = boardArea.TransformPoint(new Vector3(boardPoint.x, boardPoint.y, 0f));
        Vector3 local = ball.parent.InverseTransformPoint(world);
        return new Vector2(local.x, local.y);
    }

    private Vector2 WorldToBallParent(Vector3 worldPosition)
    {
        Vector3 local = ball.parent.InverseTransformPoint(worldPosition);
        return new Vector2(local.x, local.y);
    }

    /// <summary>
    /// Inclusive test that the ball, treated as a circle, fits fully inside the board rect.
    /// PointBlocked uses the same edges with strict comparisons, so the two agree.
    /// </summary>
    private bool InsideBoard(Vector2 point)
    {
        Rect rect = boardArea.rect;
        float margin = GetBallRadius();

        return point.x >= rect.xMin + margin &&
               point.x <= rect.xMax - margin &&
               point.y >= rect.yMin + margin &&
               point.y <= rect.yMax - margin;
    }

    /// <summary>
    /// Uses the largest distance from the pivot to the four rect corners in board space, so scale
    /// is included. For a centred 20x20 ball this is about 14.14, the circle around the whole
    /// square.
    /// </summary>
    private float GetBallRadius()
    {
        Vector3[] corners = new Vector3[4];
        ball.GetWorldCorners(corners);

        float radius = 0f;
        Vector2 center = WorldToBoard(ball.position);

        for (int i = 0; i < 4; i++)
        {
            Vector2 corner = WorldToBoard(corners[i]);
            radius = Mathf.Max(radius, Vector2.Distance(center, corner));
        }

        return radius;
    }

    private float GetPegRadius(RectTransform peg)
    {
        Vector3[] corners = new Vector3[4];
        peg.GetWorldCorners(corners);

        float radius = 0f;
        Vector2 center = WorldToBoard(peg.position);

        for (int i = 0; i < 4; i++)
        {
            Vector2 corner = WorldToBoard(corners[i]);
            radius = Mathf.Max(radius, Vector2.Distance(center, corner));
        }

        return radius;
    }

    /// <summary>
    /// Each peg becomes a circle of radius ballRadius + pegRadius + clearancePadding, so the ball's
    /// centre can be treated as a point. Example: ball 10, peg 5, padding 2 gives 17. Children
    /// without a RectTransform are skipped.
    /// </summary>
    private bool BuildObstacles()
    {
        obstacles.Clear();
        float ballRadius = GetBallRadius();

        foreach (Transform child in pegContainer)
        {
            RectTransform peg = child as RectTransform;
            if (peg == null) continue;

            float obstacleRadius = ballRadius + GetPegRadius(peg) + clearancePadding;
            Vector2 boardCenter = WorldToBoard(peg.position);
            obstacles.Add(new CircleObstacle(boardCenter, obstacleRadius));
        }

        if (obstacles.Count == 0)
        {
            Debug.LogError("No pegs found under PegContainer.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Lays nodes from the inset lower-left corner. Example: rect xMin -150, xMax 150, ball radius
    /// 10, cell 6 gives (280/6 = 46.67, floored to 46) + 1 = 47 columns.
    /// </summary>
    private bool BuildGrid()
    {
        Rect rect = boardArea.rect;
        float margin = GetBallRadius();
        left = rect.xMin + margin;
        bottom = rect.yMin + margin;
        float right = rect.xMax - margin;
        float top = rect.yMax - margin;

        gridWidth = Mathf.FloorToInt((right - left) / gridCellSize) + 1;
        gridHeight = Mathf.FloorToInt((top - bottom) / gridCellSize) + 1;

        if (gridWidth < 2 || gridHeight < 2)
        {
            Debug.LogError("BoardArea is too small for the grid.");
            return false;
        }

        blocked = new bool[gridWidth, gridHeight];
        gScore = new int[gridWidth, gridHeight];
        parentX = new int[gridWidth, gridHeight];
        parentY = new int[gridWidth, gridHeight];
        closed = new bool[gridWidth, gridHeight];

        // For a 6-unit cell this adds about 4.24 to each obstacle radius when nodes are marked, so
        // free nodes keep extra distance from pegs.
        float extra = gridCellSize * 0.7072f; // approximate diagonal clearance

        for (int x = 0; x < gridWidth; x++)
        {
            for (int y = 0; y < gridHeight; y++)
            {
                Vector2 pos = GridToPosition(x, y);
                blocked[x, y] = PointBlocked(pos, extra);
                // int.MaxValue marks a node as not yet reached. The -1 parents end the walk-back
                // in ReconstructPath.
                gScore[x, y] = int.MaxValue;
                parentX[x, y] = -1;
                parentY[x, y] = -1;
                closed[x, y] = false;
            }
        }

        return true;
    }

    private Vector2 GridToPosition(int x, int y)
    {
        return new Vector2(left + x * gridCellSize, bottom + y * gridCellSize);
    }

    /// <summary>
    /// True when the point lies outside the ball-inset board edges or strictly inside any obstacle
    /// circle widened by extraPadding. Points exactly on a circle's edge count as free.
    /// </summary>
    private bool PointBlocked(Vector2 point, float extraPadding = 0f)
    {
        Rect rect = boardArea.rect;
        float ballMargin = GetBallRadius();

        if (point.x < rect.xMin + ballMargin || point.x > rect.xMax - ballMargin ||
            point.y < rect.yMin + ballMargin || point.y > rect.yMax - ballMargin)
            return true;

        foreach (CircleObstacle obstacle in obstacles)
        {
            float radius = obstacle.radius + extraPadding;
            if ((point - obstacle.center).sqrMagnitude < radius * radius)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Rounds the point to its nearest node, then searches square rings of growing size. At the
    /// first ring that contains any free node it returns the closest one by true distance. Rings go
    /// up to ceil(ballRadius / cell) + 3, e.g. radius 10 and cell 6 give 5. Returns (-1,-1) if
    /// nothing free is found.
    /// </summary>
    private GridNode NearestFreeNode(Vector2 point)
    {
        int cx = Mathf.RoundToInt((point.x - left) / gridCellSize);
        int cy = Mathf.RoundToInt((point.y - bottom) / gridCellSize);

        GridNode result = new GridNode(-1, -1);
        float best = float.MaxValue;
        int maximumRing = Mathf.CeilToInt(GetBallRadius() / gridCellSize) + 3;

        for (int ring = 0; ring <= maximumRing; ring++)
        {
            for (int x = cx - ring; x <= cx + ring; x++)
            {
                for (int y = cy - ring; y <= cy + ring; y++)
                {
                    if (!InGrid(x, y) || blocked[x, y])
                        continue;

                    float distance = Vector2.Distance(point, GridToPosition(x, y));
                    if (distance < best)
                    {
                        best = distance;
                        result = new GridNode(x, y);
                    }
                }
            }

            // Each ring rescans its whole square, so inner nodes are compared again. The earliest
            // ring with a hit decides the result.
            if (result.x >= 0)
                return result;
        }

        return result;
    }

    private bool InGrid(int x, int y)
    {
        return x >= 0 && y >= 0 && x < gridWidth && y < gridHeight;
    }

    /// <summary>
    /// A* over the grid. The node with the lowest g + heuristic is picked by a linear scan of the
    /// open list. Costs are scaled by 1000, so a diagonal step is 1414, about 1000 times the square
    /// root of 2. Returns a straightened list of board points, or null if the endpoints cannot be
    /// joined.
    /// </summary>
    private List<Vector2> FindPath(Vector2 start, Vector2 target)
    {
        GridNode startNode = NearestFreeNode(start);
        GridNode targetNode = NearestFreeNode(target);

        if (startNode.x < 0 || targetNode.x < 0)
            return null;

        var open = new List<GridNode>();
        open.Add(startNode);
        gScore[startNode.x, startNode.y] = 0;

        int[] dx = { -1, 0, 1, -1, 1, -1, 0, 1 };
        int[] dy = { -1, -1, -1, 0, 0, 1, 1, 1 };

        while (open.Count > 0)
        {
            int bestIndex = 0;
            int bestScore = int.MaxValue;

            for (int i = 0; i < open.Count; i++)
            {
                GridNode node = open[i];
                int score = gScore[node.x, node.y] + Heuristic(node, targetNode);
                if (score < bestScore)
                {
                    bestScore = score;
                    bestIndex = i;
                }
            }

            GridNode current = open[bestIndex];
            open.RemoveAt(bestIndex);

            // Skips entries that were already expanded, so a node reached again is never processed
            // twice.
            if (closed[current.x, current.y])
                continue;

            closed[current.x, current.y] = true;

            if (current.x == targetNode.x && current.y == targetNode.y)
            {
                var path = ReconstructPath(current, start, target);
                return SmoothPath(path);
            }

            for (int i = 0; i < dx.Length; i++)
            {
                int nx = current.x + dx[i];
                int ny = current.y + dy[i];

                if (!InGrid(nx, ny) || blocked[nx, ny] || closed[nx, ny])
                    continue;

                // Prevent cutting through corners.
                if (dx[i] != 0 && dy[i] != 0)
                {
                    // A diagonal step needs both orthogonal neighbours free, so the path never
                    // squeezes between two blocked nodes. Those indices are always in the grid
                    // because both current and the neighbour are.
                    if (blocked[current.x + dx[i], current.y] || blocked[current.x, current.y + dy[i]])
                        continue;
                }

                int moveCost = (dx[i] != 0 && dy[i] != 0) ? 1414 : 1000;
                int tentative = gScore[current.x, current.y] + moveCost;

                if (tentative < gScore[nx, ny])
                {
                    gScore[nx, ny] = tentative;
                    parentX[nx, ny] = current.x;
                    parentY[nx, ny] = current.y;

                    GridNode next = new GridNode(nx, ny);
                    // A node already in the list is not added again. Its improved gScore is still
                    // used, because scores are read from the array at pick time.
                    if (!open.Exists(n => n.x == nx && n.y == ny))
                        open.Add(next);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Octile distance in the same scaled units. Example: dx 3, dy 1 gives one diagonal plus two
    /// straight steps, 1414 + 2000 = 3414.
    /// </summary>
    private int Heuristic(GridNode a, GridNode b)
    {
        int dx = Mathf.Abs(a.x - b.x);
        int dy = Mathf.Abs(a.y - b.y);
        int diagonal = Mathf.Min(dx, dy);
        int straight = Mathf.Max(dx, dy) - diagonal;
        return diagonal * 1414 + straight * 1000;
    }

    /// <summary>
    /// Walks the parent links from the goal until it reaches the start node, whose parents are -1.
    /// It then reverses the list and adds the exact start and target points. Returns null if either
    /// connection to the grid is not clear.
    /// </summary>
    private List<Vector2> ReconstructPath(GridNode end, Vector2 start, Vector2 target)
    {
        var path = new List<Vector2>();
        GridNode current = end;

        while (true)
        {
            path.Add(GridToPosition(current.x, current.y));

            if (current.x == parentX[current.x, current.y] &&
                current.y == parentY[current.x, current.y])
                break;

            int px = parentX[current.x, current.y];
            int py = parentY[current.x, current.y];

            if (px < 0 || py < 0)
                break;

            current = new GridNode(px, py);
        }

        path.Reverse();

        // Start and end points can be slightly outside the grid, so connect to them explicitly.
        // The ball starts at the start point, so a start that cannot reach the first node
        // directly rejects the whole path.
        if (SegmentIsSafe(start, path[0]))
            path.Insert(0, start);
        else
            return null;

        if (SegmentIsSafe(path[path.Count - 1], target))
            path.Add(target);
        else
            return null;

        return path;
    }

    /// <summary>
    /// Greedy straightening. From each anchor it looks for the farthest later point with a clear
    /// direct segment, trying from the end backwards. If none is found it falls back to the next
    /// point. Example: if p0 to p4 is clear, a five-point path becomes [p0, p4]. Paths under three
    /// points come back unchanged.
    /// </summary>
    private List<Vector2> SmoothPath(List<Vector2> path)
    {
        if (path == null || path.Count < 3)
            return path;

        var smoothed = new List<Vector2>();
        int anchor = 0;
        smoothed.Add(path[0]);

        while (anchor < path.Count - 1)
        {
            int next = anchor + 1;
            for (int i = path.Count - 1; i > anchor + 1; i--)
            {
                if (SegmentIsSafe(path[anchor], path[i]))
                {
                    next = i;
                    break;
                }
            }

            smoothed.Add(path[next]);
            anchor = next;
        }

        return smoothed;
    }

    /// <summary>
    /// A segment is clear when both ends fit inside the board and it stays at least obstacle.radius
    /// from every peg centre. Touching the circle exactly is allowed.
    /// </summary>
    private bool SegmentIsSafe(Vector2 a, Vector2 b)
    {
        if (!InsideBoard(a) || !InsideBoard(b))
            return false;

        foreach (CircleObstacle obstacle in obstacles)
        {
            if (DistanceToSegment(obstacle.center, a, b) < obstacle.radius)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Projects the point onto the segment and clamps t to the segment's ends. A zero-length
    /// segment falls back to endpoint a. Example: a (0,0), b (10,0), point (15,3): t clamps to 1,
    /// closest point (10,0), distance about 5.83.
    /// </summary>
    private float DistanceToSegment(Vector2 point, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float t = ab.sqrMagnitude > 0f
            ? Mathf.Clamp01(Vector2.Dot(point - a, ab) / ab.sqrMagnitude)
            : 0f;

        Vector2 closest = a + t * ab;
        return Vector2.Distance(point, closest);
    }

    /// <summary>
    /// Null paths and single-point paths fail, since a move needs at least two points.
    /// </summary>
    private bool ValidatePath(List<Vector2> path)
    {
        if (path == null || path.Count < 2)
            return false;

        for (int i = 1; i < path.Count; i++)
        {
            if (!SegmentIsSafe(path[i - 1], path[i]))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Stops any running tween when the component is disabled and resets the flag, so the next
    /// PlayToSlot can start.
    /// </summary>
    private void OnDisable()
    {
        if (activeSequence != null && activeSequence.IsActive())
            activeSequence.Kill();

        activeSequence = null;
        IsAnimating = false;
    }
}
