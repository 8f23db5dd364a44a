// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.GameEngine2D), written from
// what the game calls: the node tree, sprites and labels, the scheduler, actions, scene
// transitions and the Director's frame loop. There is no window and no drawing: the frame loop is
// fed by a pad script on standard input, and its "draw" command prints the current scene as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public delegate void DSchedulerFunc (float dt);

	public class Node
	{
		public Vector2 Position { get; set; }
		public Vector2 Scale { get; set; } = new Vector2 (1f, 1f);
		public float Angle { get; set; }
		public bool Visible { get; set; } = true;
		public Node Parent { get; private set; }
		public List<Node> Children { get; } = new List<Node> ();
		public bool IsRunning { get; private set; }

		int _order;
		bool _disposeOnExit;
		// Kept on the node, so that cleaning up a node that is no longer reachable (from a
		// finalizer) touches nothing that the frame loop reads.
		internal bool Paused;
		internal readonly List<Scheduler.Entry> Entries = new List<Scheduler.Entry> ();
		internal readonly List<ActionBase> Actions = new List<ActionBase> ();

		public void AddChild (Node child, int order = 0)
		{
			child.Parent = this;
			child._order = order;
			int index = Children.Count;
			while (index > 0 && Children[index - 1]._order > order)
				index--;
			Children.Insert (index, child);
			if (IsRunning)
				child.OnEnter ();
		}

		public void RemoveChild (Node child, bool doCleanup)
		{
			if (child == null || child.Parent != this)
				return;
			Children.Remove (child);
			child.Parent = null;
			if (child.IsRunning)
				child.OnExit ();
			if (doCleanup)
				child.Cleanup ();
		}

		public void RemoveAllChildren (bool doCleanup)
		{
			foreach (var child in Children.ToArray ())
				RemoveChild (child, doCleanup);
		}

		public virtual void OnEnter ()
		{
			foreach (var child in Children.ToArray ())
				child.OnEnter ();
			Paused = false;
			IsRunning = true;
		}

		public virtual void OnExit ()
		{
			Paused = true;
			IsRunning = false;
			foreach (var child in Children.ToArray ())
				child.OnExit ();
			if (_disposeOnExit) {
				_disposeOnExit = false;
				Cleanup ();
			}
		}

		public void RegisterDisposeOnExitRecursive () { _disposeOnExit = true; }

		/// <summary>Stops the actions and schedules of this node and its subtree.</summary>
		public void Cleanup ()
		{
			UnscheduleAll ();
			StopAllActions ();
			foreach (var child in Children.ToArray ())
				child.Cleanup ();
		}

		public virtual void Update (float dt) { }

		public void ScheduleUpdate (int priority = 0)
		{
			UnscheduleUpdate ();
			// The priority is ignored here, so updates run in the order they were scheduled,
			// whereas the SDK's scheduler orders entries by priority.
			Scheduler.Instance.Add (this, new Scheduler.Entry { Node = this, IsUpdate = true });
		}

		public void UnscheduleUpdate () { RemoveEntries (e => e.IsUpdate); }
		public void UnscheduleAll () { RemoveEntries (e => true); }
		internal void RemoveEntries (Predicate<Scheduler.Entry> match)
		{
			if (Entries.Count == 0)
				return;
			foreach (var entry in Entries.Where (e => match (e)).ToArray ()) {
				entry.Removed = true;
				Entries.Remove (entry);
			}
		}

		public void PauseSchedulerAndActions () { Paused = true; }
		public void ResumeSchedulerAndActions () { Paused = false; }

		public void RunAction (ActionBase action)
		{
			action.Start (this);
			Actions.Add (action);
			Scheduler.Instance.RunningActions.Add (action);
		}

		public void StopActionByTag (int tag) { StopActions (a => a.Tag == tag); }
		public void StopAllActions () { StopActions (a => true); }
		void StopActions (Func<ActionBase, bool> match)
		{
			if (Actions.Count == 0)
				return;
			foreach (var action in Actions.Where (match).ToArray ()) {
				action.Stopped = true;
				Actions.Remove (action);
			}
		}

		internal virtual string Describe () { return null; }
	}

	public class Scene : Node
	{
		public Camera2D Camera { get; } = new Camera2D ();
	}

	public class Camera2D
	{
		/// <summary>
		/// This does nothing here, and CalcBounds below always gives the whole screen from the
		/// origin. In the SDK the camera follows its view, and CalcBounds gives the world area the
		/// camera shows.
		/// </summary>
		public void SetViewFromViewport () { }

		public Bounds2 CalcBounds ()
		{
			var screen = Director.Instance.GL.Context.Screen;
			return new Bounds2 (new Vector2 (0f, 0f), new Vector2 (screen.Width, screen.Height));
		}
	}

	/// <summary>Position, size and pivot of a sprite's quad.</summary>
	public struct TRS
	{
		public Vector2 T;
		public Vector2 S;
		public void Centering (Vector2 normalizedCenter)
		{
			T = new Vector2 (-S.X * normalizedCenter.X, -S.Y * normalizedCenter.Y);
		}
	}

	public class SpriteBase : Node
	{
		public TRS Quad;
		public Vector4 Color { get; set; } = Colors.White;
		public TextureInfo TextureInfo { get; set; }

		public void CenterSprite () { Quad.Centering (new Vector2 (0.5f, 0.5f)); }

		/// <summary>
		/// This is always the whole texture here, even for a SpriteTile on a tiled texture, where
		/// the SDK gives the size of one tile.
		/// </summary>
		public Vector2 CalcSizeInPixels () { return TextureInfo.TextureSizef; }

		internal override string Describe ()
		{
			return TextureInfo == null ? null : TextureInfo.Texture.FileName;
		}
	}

	public class SpriteUV : SpriteBase
	{
		public SpriteUV () { }
		public SpriteUV (TextureInfo textureInfo) { TextureInfo = textureInfo; }
	}

	public class SpriteTile : SpriteBase
	{
		public Vector2i TileIndex2D { get; set; }
		public SpriteTile () { }
		public SpriteTile (TextureInfo textureInfo) { TextureInfo = textureInfo; }
	}

	public class SpriteList : Node
	{
		public TextureInfo TextureInfo { get; set; }
		public SpriteList (TextureInfo textureInfo) { TextureInfo = textureInfo; }
		internal override string Describe () { return TextureInfo.Texture.FileName; }
	}

	public class Label : SpriteBase
	{
		public string Text { get; set; }
		public FontMap FontMap { get; set; }

		public Label (string text, FontMap fontMap) { Text = text; FontMap = fontMap; }

		public Bounds2 GetlContentLocalBounds ()
		{
			// Here the width is the character count times the font size, not the measured glyph
			// widths that the SDK's label uses.
			int size = FontMap.Font.Size;
			return new Bounds2 (new Vector2 (0f, 0f), new Vector2 (Text.Length * size, size));
		}

		internal override string Describe () { return "\"" + Text + "\""; }
	}

	public abstract class ActionBase
	{
		public int Tag { get; set; }
		internal bool Stopped;
		internal Node Target;

		internal virtual void Start (Node target) { Target = target; }

		/// <summary>Advances by dt; true once the action is done.</summary>
		internal abstract bool Step (float dt);
	}

	public abstract class TimedAction : ActionBase
	{
		readonly float _duration;
		float _elapsed;

		protected TimedAction (float duration) { _duration = duration; }

		internal override void Start (Node target) { base.Start (target); _elapsed = 0f; }

		internal override bool Step (float dt)
		{
			_elapsed += dt;
			float t = _duration <= 0f ? 1f : System.Math.Min (1f, _elapsed / _duration);
			if (_elapsed + 1e-4f >= _duration)
				t = 1f;
			Apply (t);
			return t >= 1f;
		}

		protected virtual void Apply (float t) { }
	}

	public class DelayTime : TimedAction
	{
		public DelayTime (float duration) : base (duration) { }
	}

	public class MoveTo : TimedAction
	{
		readonly Vector2 _to;
		Vector2 _from;

		public MoveTo (Vector2 target, float duration) : base (duration) { _to = target; }

		internal override void Start (Node target) { base.Start (target); _from = target.Position; }

		protected override void Apply (float t)
		{
			Target.Position = new Vector2 (_from.X + (_to.X - _from.X) * t, _from.Y + (_to.Y - _from.Y) * t);
		}
	}

	public class TintTo : TimedAction
	{
		readonly Vector4 _to;
		Vector4 _from;

		public TintTo (Vector4 color, float duration) : base (duration) { _to = color; }

		internal override void Start (Node target) { base.Start (target); _from = ((SpriteBase)target).Color; }

		protected override void Apply (float t)
		{
			((SpriteBase)Target).Color = new Vector4 (_from.X + (_to.X - _from.X) * t, _from.Y + (_to.Y - _from.Y) * t,
				_from.Z + (_to.Z - _from.Z) * t, _from.W + (_to.W - _from.W) * t);
		}
	}

	public class CallFunc : ActionBase
	{
		readonly Action _func;
		public CallFunc (Action func) { _func = func; }
		internal override bool Step (float dt) { _func (); return true; }
	}

	public class Sequence : ActionBase
	{
		readonly List<ActionBase> _actions = new List<ActionBase> ();
		int _index;
		bool _started;

		public void Add (ActionBase action) { _actions.Add (action); }

		internal override void Start (Node target) { base.Start (target); _index = 0; _started = false; }

		internal override bool Step (float dt)
		{
			while (_index < _actions.Count) {
				var action = _actions[_index];
				if (!_started) {
					action.Start (Target);
					_started = true;
				}
				bool done = action.Step (dt);
				if (Stopped || !done)
					return Stopped;
				_index++;
				_started = false;
				dt = 0f;
			}
			return true;
		}
	}

	public class Scheduler
	{
		public static Scheduler Instance { get; internal set; }

		internal class Entry
		{
			public Node Node;
			public DSchedulerFunc Func;
			public float Interval;
			public float Elapsed;
			public bool IsUpdate;
			public bool Removed;
		}

		readonly List<Entry> _entries = new List<Entry> ();
		internal readonly List<ActionBase> RunningActions = new List<ActionBase> ();

		internal void Add (Node node, Entry entry)
		{
			node.Entries.Add (entry);
			_entries.Add (entry);
		}

		/// <summary>Calls func every interval seconds (0: every frame); paused sets the node's pause flag.</summary>
		public void Schedule (Node node, DSchedulerFunc func, float interval, bool paused = false, int priority = 0)
		{
			Unschedule (node, func);
			node.Paused = paused;
			Add (node, new Entry { Node = node, Func = func, Interval = interval });
		}

		public void Unschedule (Node node, DSchedulerFunc func)
		{
			node.RemoveEntries (e => !e.IsUpdate && e.Func.Equals (func));
		}

		internal void Tick (float dt)
		{
			foreach (var entry in _entries.ToArray ()) {
				if (entry.Removed || entry.Node.Paused || (entry.IsUpdate && !entry.Node.IsRunning))
					continue;
				if (entry.IsUpdate)
					entry.Node.Update (dt);
				else if (entry.Interval <= 0f)
					entry.Func (dt);
				else {
					entry.Elapsed += dt;
					if (entry.Elapsed + 1e-4f >= entry.Interval) {
						float elapsed = entry.Elapsed;
						entry.Elapsed -= entry.Interval;
						entry.Func (elapsed);
					}
				}
			}
			_entries.RemoveAll (e => e.Removed);

			foreach (var action in RunningActions.ToArray ()) {
				if (action.Stopped || action.Target.Paused)
					continue;
				if (action.Step (dt) && !action.Stopped) {
					action.Stopped = true;
					action.Target.Actions.Remove (action);
				}
			}
			RunningActions.RemoveAll (a => a.Stopped);
		}
	}

	public class TransitionScene : Scene
	{
		public Scene NextScene { get; private set; }
		public float Duration { get; set; }
		public DTween Tween { get; set; }
		/// <summary>
		/// No fade is drawn and Tween is never read in this stub. The Director keeps the old scene
		/// current for Duration seconds and then switches, whereas the SDK runs the transition as
		/// the current scene.
		/// </summary>
		public TransitionScene (Scene nextScene) { NextScene = nextScene; }
	}

	public class TransitionCrossFade : TransitionScene
	{
		public TransitionCrossFade (Scene nextScene) : base (nextScene) { }
	}

	public class TransitionSolidFade : TransitionScene
	{
		public TransitionSolidFade (Scene nextScene) : base (nextScene) { }
	}

	public class TransitionDirectionalFade : TransitionScene
	{
		public TransitionDirectionalFade (Scene nextScene) : base (nextScene) { }
	}

	public class GraphicsContextAlpha
	{
		public GraphicsContext Context { get; private set; }
		public GraphicsContextAlpha (GraphicsContext context) { Context = context; }
	}

	public class Director
	{
		const float FrameTime = 1f / 60f;

		public static Director Instance { get; private set; }
		public GraphicsContextAlpha GL { get; private set; }
		public Scene CurrentScene { get; private set; }

		TransitionScene _transition;
		float _transitionTime;

		int _framesLeft;
		GamePadButtons _held;
		float _analogLeftX;

		Director (GraphicsContext context) { GL = new GraphicsContextAlpha (context); }

		/// <summary>
		/// The capacities are ignored here, whereas the SDK sizes its sprite and draw-helper
		/// buffers from them.
		/// </summary>
		public static void Initialize (uint spritesCapacity, uint drawHelpersCapacity, GraphicsContext context)
		{
			Instance = new Director (context);
			Scheduler.Instance = new Scheduler ();
		}

		/// <summary>Runs frames until the pad script on standard input ends.</summary>
		public void RunWithScene (Scene scene, bool manualLoop)
		{
			SetScene (scene);
			while (NextPadFrame ()) {
				Scheduler.Instance.Tick (FrameTime);
				if (_transition != null) {
					_transitionTime += FrameTime;
					if (_transitionTime + 1e-4f >= _transition.Duration) {
						var next = _transition.NextScene;
						_transition = null;
						SetScene (next);
					}
				}
			}
		}

		public void ReplaceScene (Scene scene)
		{
			_transition = scene as TransitionScene;
			_transitionTime = 0f;
			if (_transition == null)
				SetScene (scene);
		}

		void SetScene (Scene scene)
		{
			if (CurrentScene != null)
				CurrentScene.OnExit ();
			CurrentScene = scene;
			Console.WriteLine ("scene " + scene.GetType ().Name);
			scene.OnEnter ();
		}

		// Script lines: "N [Button ...] [LeftX=v]" holds them for N frames, "draw" prints the screen.
		bool NextPadFrame ()
		{
			while (_framesLeft <= 0) {
				string line = Console.In.ReadLine ();
				if (line == null)
					return false;
				line = line.Trim ();
				if (line.Length == 0 || line.StartsWith ("#"))
					continue;
				if (line == "draw") {
					Draw (CurrentScene, 0);
					continue;
				}
				string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
				_framesLeft = int.Parse (words[0]);
				_held = 0;
				_analogLeftX = 0f;
				foreach (string word in words.Skip (1)) {
					if (word.StartsWith ("LeftX="))
						_analogLeftX = float.Parse (word.Substring (6), CultureInfo.InvariantCulture);
					else
						_held |= Enum.Parse<GamePadButtons> (word);
				}
			}
			_framesLeft--;
			GamePad.SetFrame (_held, _analogLeftX);
			return true;
		}

		static void Draw (Node node, int depth)
		{
			if (!node.Visible)
				return;
			string line = new string (' ', depth * 2) + node.GetType ().Name;
			string description = node.Describe ();
			if (description != null)
				line += " " + description;
			line += string.Format (CultureInfo.InvariantCulture, " {0:0},{1:0}", node.Position.X, node.Position.Y);
			var sprite = node as SpriteBase;
			if (sprite != null && sprite.Color.W < 1f)
				line += string.Format (CultureInfo.InvariantCulture, " a={0:0.##}", sprite.Color.W);
			Console.WriteLine (line);
			foreach (var child in node.Children)
				Draw (child, depth + 1);
		}
	}
}
