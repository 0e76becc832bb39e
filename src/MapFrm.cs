using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
    public class MapFrm : Form
    {
        /// <summary>
        /// Each grid cell is 160x100 pixels and each box 120x40, which leaves gaps of 40 pixels
        /// across and 60 down for the exit lines.
        /// </summary>
        private const int CellWidth = 160, CellHeight = 100, BoxWidth = 120, BoxHeight = 40;

        /// <summary>
        /// Centres the label on the point passed to DrawString.
        /// </summary>
        private static readonly StringFormat Centred = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

        private Game game;

        private Panel pnlMap;
        private Button btnClose;

        /// <summary>
        /// Keyed by room UniqueID so pnlMap_Paint can find the box an exit's DestinationRoom points
        /// at.
        /// </summary>
        private Dictionary<Guid, Label> boxes = new Dictionary<Guid, Label>();

        public MapFrm(ref Game game)
        {
            InitializeComponent();
            this.game = game;
            LayoutRooms();
        }

        /// <summary>
        /// Grid offset for one direction, with y growing downward so North is -1. Up, Down, In and
        /// Out give Point.Empty, which callers treat as having no place on the grid.
        /// </summary>
        private static Point Step(Exit.Directions direction)
        {
            switch (direction)
            {
                case Exit.Directions.North: return new Point(0, -1);
                case Exit.Directions.South: return new Point(0, 1);
                case Exit.Directions.East: return new Point(1, 0);
                case Exit.Directions.West: return new Point(-1, 0);
                case Exit.Directions.NorthEast: return new Point(1, -1);
                case Exit.Directions.NorthWest: return new Point(-1, -1);
                case Exit.Directions.SouthEast: return new Point(1, 1);
                case Exit.Directions.SouthWest: return new Point(-1, 1);
                default: return Point.Empty;
            }
        }

        /// <summary>
        /// Scans squares of growing radius around cell, row by row, and returns the first cell not
        /// in used. Cell itself is checked too, but only after the row above it. For example,
        /// around (3,2) with (2,1) free, r=1 returns (2,1).
        /// </summary>
        private static Point FreeCellNear(Point cell, Dictionary<Point, Room> used)
        {
            for (int r = 1; ; r++)
                for (int dy = -r; dy <= r; dy++)
                    for (int dx = -r; dx <= r; dx++)
                    {
                        Point p = new Point(cell.X + dx, cell.Y + dy);
                        if (!used.ContainsKey(p))
                            return p;
                    }
        }

        /// <summary>
        /// Null for an inactive exit, an unparsable DestinationRoom or a room not in the game; such
        /// exits place nothing.
        /// </summary>
        private Room Destination(Exit exit, Dictionary<Guid, Room> rooms)
        {
            Guid id;
            Room room;
            if (exit.bActive && Guid.TryParse(exit.DestinationRoom, out id) && rooms.TryGetValue(id, out room))
                return room;
            return null;
        }

        // Breadth-first from the first room: each neighbour goes one cell in its exit's direction
        // (Up/Down/In/Out and taken cells: the nearest free cell). Unreached rooms start new groups below.
        private void LayoutRooms()
        {
            Dictionary<Guid, Room> rooms = new Dictionary<Guid, Room>();
            foreach (Room room in game.RoomList)
                rooms[room.UniqueID] = room;
            Dictionary<Room, Point> cells = new Dictionary<Room, Point>();
            Dictionary<Point, Room> used = new Dictionary<Point, Room>();
            // Starts at -2 so the first group starts at row 0. Each later group starts two rows
            // below the lowest used row, leaving one empty row between groups.
            int bottom = -2;
            foreach (Room start in game.RoomList)
            {
                // Rooms reached from an earlier group are already placed.
                if (cells.ContainsKey(start))
                    continue;
                Queue<Room> queue = new Queue<Room>();
                cells[start] = new Point(0, bottom + 2);
                used[cells[start]] = start;
                queue.Enqueue(start);
                while (queue.Count > 0)
                {
                    Room room = queue.Dequeue();
                    foreach (Exit exit in room.Exits)
                    {
                        Room next = Destination(exit, rooms);
                        // A room keeps the cell of the first exit that reached it.
                        if (next == null || cells.ContainsKey(next))
                            continue;
                        Point step = Step(exit.Direction);
                        Point cell = new Point(cells[room].X + step.X, cells[room].Y + step.Y);
                        // A directionless exit would otherwise land on the room's own cell.
                        if (step.IsEmpty || used.ContainsKey(cell))
                            cell = FreeCellNear(cell, used);
                        cells[next] = cell;
                        used[cell] = next;
                        queue.Enqueue(next);
                    }
                }
                // Recomputed over every cell used so far, not just this group's cells.
                foreach (Point p in used.Keys)
                    bottom = Math.Max(bottom, p.Y);
            }
            // The minimums start at 0, so boxes shift only when cells go negative. For example, a
            // room at (-2,-1) draws at (20,20).
            int minX = 0, minY = 0;
            foreach (Point p in used.Keys)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
            }
            foreach (KeyValuePair<Room, Point> pair in cells)
            {
                Label box = new Label();
                box.BorderStyle = BorderStyle.FixedSingle;
                box.BackColor = Color.White;
                // A 20-pixel margin. For example, cell (1,2) with both minimums at 0 draws at
                // (180,220).
                box.Location = new Point(20 + (pair.Value.X - minX) * CellWidth, 20 + (pair.Value.Y - minY) * CellHeight);
                box.Size = new Size(BoxWidth, BoxHeight);
                box.Text = pair.Key.Name;
                box.TextAlign = ContentAlignment.MiddleCenter;
                // Shows an & in a room name literally.
                box.UseMnemonic = false;
                // Paint reads the room's exits through Tag.
                box.Tag = pair.Key;
                boxes[pair.Key.UniqueID] = box;
                pnlMap.Controls.Add(box);
            }
        }

        /// <summary>
        /// Draws one line between box centres for each active exit whose room has a box, so a
        /// two-way exit draws the same line twice. For directionless exits, the direction name sits
        /// a third of the way along the line, near the room being left.
        /// </summary>
        private void pnlMap_Paint(object sender, PaintEventArgs e)
        {
            foreach (Label box in boxes.Values)
            {
                foreach (Exit exit in ((Room)box.Tag).Exits)
                {
                    Guid id;
                    Label other;
                    if (!exit.bActive || !Guid.TryParse(exit.DestinationRoom, out id) || !boxes.TryGetValue(id, out other))
                        continue;
                    Point a = new Point(box.Left + BoxWidth / 2, box.Top + BoxHeight / 2);
                    Point b = new Point(other.Left + BoxWidth / 2, other.Top + BoxHeight / 2);
                    e.Graphics.DrawLine(Pens.Black, a, b);
                    if (Step(exit.Direction).IsEmpty)
                        e.Graphics.DrawString(exit.Direction.ToString(), Font, Brushes.Blue, (a.X * 2 + b.X) / 3f, (a.Y * 2 + b.Y) / 3f, Centred);
                }
            }
        }

        /// <summary>
        /// pnlMap is added first so that it fills only the space btnClose leaves. The panel is
        /// invalidated on Scroll so the exit lines are redrawn where the boxes moved.
        /// </summary>
        private void InitializeComponent()
        {
            pnlMap = new Panel();
            btnClose = new Button();
            SuspendLayout();
            pnlMap.AutoScroll = true;
            pnlMap.AutoScrollMargin = new Size(20, 20);
            pnlMap.Dock = DockStyle.Fill;
            pnlMap.Paint += new PaintEventHandler(pnlMap_Paint);
            pnlMap.Scroll += (s, e) => pnlMap.Invalidate();
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Dock = DockStyle.Bottom;
            btnClose.Text = "Close";
            ClientSize = new Size(800, 600);
            Controls.Add(pnlMap);
            Controls.Add(btnClose);
            CancelButton = btnClose;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Map Designer";
            ResumeLayout(false);
        }
    }
}
