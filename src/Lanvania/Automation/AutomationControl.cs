/*
 * Simulates mouse and keyboard input so automated tests can drive sprites on screen. A click
 * starts with ClickOnSprite or ClickOnPoint. These choose a point in world units, move the mouse
 * there (converted to screen space through the main camera), subscribe to the sprite's press
 * events and press the button. The caller later calls ReleaseMouseButton. IsProcessingClick and
 * _pressNotTaken are shared by the click methods, the sprite event handlers and the release:
 * together they decide when a click counts as finished. WalkToPoint and WalkPath move a point a
 * little per call (WalkPath needs PreparePath first), and PageTurn builds a multi-call drag from
 * these pieces.
 */
#region

using System.Collections.Generic;
using System.Linq;
using SelvoVel;
using Lanvania.Automation.Interface;
using Lanvania.Automation.TestAutomation;
using QuaviTix;
using ValneRex;
using ValneRex.DirectionalPath;
using ValneRex.Enum;
using ValneRex.Enum.Automation;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Uniject.Impl;
using CirclePath = ValneRex.DirectionalPath.CirclePath;
using Color = QuaviTix.Color;
using HorizontalLinePath = ValneRex.DirectionalPath.HorizontalLinePath;
using PathBase = ValneRex.DirectionalPath.PathBase;
using Point = QuaviTix.Point;
using SlopedLinePath = ValneRex.DirectionalPath.SlopedLinePath;
using System;
using VerticalLinePath = ValneRex.DirectionalPath.VerticalLinePath;
using Uniject;

#endregion

namespace Lanvania.Automation
{
  public class AutomationControl : IAutomationControl
  {
    /// <summary>
    /// Cameras.Main is used for every world-to-screen conversion, so it must be set before any
    /// mouse position is set or logged.
    /// </summary>
    public ICameras Cameras;

    /// <summary>
    /// Every mouse press, release and position change goes through this input object.
    /// </summary>
    private readonly AutomationInput _input;

    private readonly IAutomationKeyboard _keyboard;
    private readonly ILayoutManager _lm;
    /// <summary>
    /// SetMousePosition moves element 0 when ShowMouseIndicator is true, so an indicator sprite
    /// must be added here before that flag is turned on.
    /// </summary>
    private readonly List<IRectangleSprite> _mousePoint = new List<IRectangleSprite>();
    private readonly List<IRectangleSprite> _grid = new List<IRectangleSprite>();
    /// <summary>
    /// Holds the 1x1 marker rectangles that FindClickPoint draws at search points where the wanted
    /// sprite was not hit.
    /// </summary>
    private readonly List<IRectangleSprite> _junk = new List<IRectangleSprite>();
    /// <summary>
    /// Points that already have a marker, so FindClickPoint draws each marker only once across
    /// searches.
    /// </summary>
    private readonly List<Point> _screenPoints = new List<Point>();
    private IRectangleSprite _rectangeSprite;
    /// <summary>
    /// Set by PreparePath and advanced by WalkPath; it keeps the previous path when PreparePath
    /// gets a type it does not handle.
    /// </summary>
    private PathBase _path;
    /// <summary>
    /// Together with _dropSpot, keeps the drag position between PageTurn calls, since each call
    /// moves the drag only one step.
    /// </summary>
    private Point _walkingPoint;
    private Point _dropSpot;
    private bool _verbose;
    /// <summary>
    /// True from the moment a click presses until a watched sprite reports PressBegan; while it
    /// stays true, ReleaseMouseButton ends the click itself.
    /// </summary>
    private bool _pressNotTaken;
    private readonly IAutomationDetector _automationDetector;
    public bool ShowMouseIndicator = false;
    public bool Trace = true;

    private readonly ILogger _logger;

    public AutomationControl(ICameras cameras, IInput input, IKeyboard keyboard,
                             ILayoutManager layoutManager, ILogger logger,
                             IAutomationDetector automationDetector, IApplication application)
    {
      _input = input as AutomationInput;
      _logger = logger;
      _automationDetector = automationDetector;

      // The keyboard is kept only when its runtime type name contains "Automation"; otherwise an
      // error is logged and _keyboard stays null, which SendString checks before use.
      if (keyboard.GetType().ToString().Contains("Automation"))
      {
        _keyboard = (IAutomationKeyboard)keyboard;
        if (_keyboard == null) _logger.Error(string.Format("Unable to cast {0} to an IAutomationKeyboard", keyboard.GetType()));
      }
      else
      {
        _logger.Error(string.Format("Wrong Keyboard Type: {0}", keyboard.GetType()));
      }

      Verbose = false;
      _lm = layoutManager;
      Cameras = cameras;
    }

    public bool Verbose { get { return _verbose; } set { _verbose = value; } }

    /// <summary>
    /// Set when a click presses. It is cleared by the sprite's PressEnded, by a release when no
    /// sprite took the press, by a forced release, or by ClickOnSprite when no click point is
    /// found.
    /// </summary>
    public bool IsProcessingClick { get; private set; }

    public void CreateGrid(Activity activity)
    {
    }

    /// <summary>
    /// Logs every sprite whose hit test contains the point, walking the Sprites list from its end
    /// to its start, with clickability, ZIndex and enabled state; nothing is logged when no layout
    /// manager is available.
    /// </summary>
    public void WhatsUnderPoint(Point inputPoint, ILayoutManager layoutManager = null, LoggingLevel logLevel = LoggingLevel.Info)
    {
      if (layoutManager == null) layoutManager = _lm;

      if (layoutManager == null) return;

      for (int i = layoutManager.Sprites.Count - 1; i >= 0; i--)
      {
        ISprite sprite = layoutManager.Sprites[i];
        string message = string.Empty;
        if (sprite.HitTest(inputPoint))
        {
          if (sprite.IsClickable)
            message = string.Format("Clickable: {0} ZIndex: {1} Enabled: {2}", sprite.MediaName, sprite.ZIndex, sprite.IsEnabled);
          else
            message = string.Format("Not Clickable: {0} ZIndex: {1} Enabled: {2}", sprite.MediaName, sprite.ZIndex, sprite.IsEnabled);
        }

        if (!string.IsNullOrEmpty(message))
        {
          // Warning, Error and Debug have their own logger calls; every other level, Info
          // included, goes to Info.
          switch (logLevel)
          {
            case LoggingLevel.Warning:
              _logger.Warning(message);
              break;
            case LoggingLevel.Error:
              _logger.Error(message);
              break;
            case LoggingLevel.Debug:
              _logger.Debug(message);
              break;
            default:
              _logger.Info(message);
              break;
          }
        }
      }
    }

    /// <summary>
    /// Returns all sprites hit at the point in the same back-to-front order as WhatsUnderPoint,
    /// clickable or not; the list is empty when nothing is hit or no layout manager exists.
    /// </summary>
    public List<ISprite> UnderPoint(Point inputPoint, ILayoutManager layoutManager = null)
    {
      var returnValue = new List<ISprite>();
      if (layoutManager == null)
      {
        layoutManager = _lm;
        if (layoutManager == null) return returnValue;
      }

      for (int i = layoutManager.Sprites.Count - 1; i >= 0; i--)
      {
        ISprite sprite = layoutManager.Sprites[i];

        if (sprite.HitTest(inputPoint))
        {
          returnValue.Add(sprite);
        }
      }

      return returnValue;
    }


    public void CreateMouseIndicator(Activity activity)
    {
    }


    /// <summary>
    /// Builds the path that WalkPath follows from the given PathInfo, so it must run before the
    /// first WalkPath call for that path.
    /// </summary>
    public void PreparePath(PathInfo path)
    {
      switch (path.PathType)
      {
        // The arc path is built from StartPoint and MidPoint1 only; MidPoint2 and EndPoint are not
        // passed.
        case PathType.ThreePointArc:
          _path = new CirclePath(path.Speed, path.StartPoint.ToVector3(), path.MidPoint1.ToVector3());
          break;
        case PathType.BezierCurve:
          _path = new BezierPath(path.Speed, path.StartPoint.ToVector3(), path.MidPoint1.ToVector3(), path.MidPoint2.ToVector3(), path.EndPoint.ToVector3());
          break;
        case PathType.HorizontalLine:
          _path = new HorizontalLinePath(path.Speed, path.StartPoint.ToVector3(), path.EndPoint.ToVector3());
          break;
        case PathType.SlopedLine:
          _path = new SlopedLinePath(path.Speed, path.StartPoint.ToVector3(), path.EndPoint.ToVector3());
          break;
        case PathType.VerticalLine:
          _path = new VerticalLinePath(path.Speed, path.StartPoint.ToVector3(), path.EndPoint.ToVector3());
          break;
      }
    }


    /// <summary>
    /// Advances currentPoint one position along the prepared path and reports whether it reached
    /// the end. The path works in coordinates relative to parent.Location, so the point is made
    /// relative before the path step and shifted back after it.
    /// </summary>
    public bool WalkPath(ref Point currentPoint, IGraphic parent, PathInfo path, float step = 2f, bool autowalk = true)
    {
      bool returnValue = false;
      // Example: parent at (100,100) and currentPoint (120,100) give the path the relative
      // position (20,0); its next position is converted back and offset by (100,100).
      currentPoint = parent.Location + Translator.ToPoint(_path.GetNextPosition((currentPoint - parent.Location).ToVector3()), true);
      if (autowalk)
      {
        SetMousePosition(currentPoint);
      }

      // When start and end are equal, the point is nudged by (1,1) and the walk never reports
      // completion.
      if (path.StartPoint == path.EndPoint)
      {
        currentPoint = currentPoint + new Point(1, 1);
        return false;
      }

      double distance = currentPoint.DistanceFrom((parent.Location + path.EndPoint));
      
      // Done means within step of parent.Location + EndPoint. Example: end (150,100), point
      // (148,101), step 2 gives a distance of about 2.24, so not done yet. A CirclePath never
      // reports done.
      if (distance < step && _path.GetType() != typeof(CirclePath))
      {
        returnValue = true;
      }
      return returnValue;
    }

    /// <summary>
    /// Moves start at most step units straight toward dest per call and returns true only on the
    /// call that lands on dest.
    /// </summary>
    public bool WalkToPoint(ref Point start, Point dest, float step = 2f, bool autowalk = true)
    {
      bool returnValue = false;
      if (Verbose) _logger.Debug(string.Format("* Walking: {0} to {1}", start, dest));

      // A distance exactly equal to step falls to the else branch, which snaps to dest.
      if (start.DistanceFrom(dest) > step)
      {
        double xdist = dest.X - start.X;
        double ydist = dest.Y - start.Y;
        double dist = System.Math.Sqrt((xdist * xdist) + (ydist * ydist));

        // Scales the offset to length step. Example: start (0,0), dest (30,40), step 10: dist is
        // 50, so the move is (6,8) and start becomes (6,8).
        xdist = xdist / dist * step;
        ydist = ydist / dist * step;

        start.X = start.X + xdist;
        start.Y = start.Y + ydist;
      }
      else
      {
        // The last partial step snaps exactly onto dest, so the caller can compare points without
        // overshoot.
        start.X = dest.X;
        start.Y = dest.Y;
        returnValue = true;
      }

      if (autowalk) SetMousePosition(start);

      return returnValue;
    }

    public void EnableAutomation()
    {
      _input.EnableAutomation();
    }

    /// <summary>
    /// Besides the mouse, this also takes the keyboard out of automation mode when an automation
    /// keyboard was accepted.
    /// </summary>
    public void DisableAutomation()
    {
      _input.DisableAutomaton();
      if (_keyboard != null) _keyboard.DisableAutomaton();
    }


    /// <summary>
    /// Takes a point in world units. In GUI mode it logs an error for points outside 0..800 by
    /// 0..600 (bounds inclusive), but it still moves the mouse there.
    /// </summary>
    public void SetMousePosition(Point location)
    {
      if (_automationDetector.IsGUIMode && (location.X < 0 || location.X > 800 || location.Y < 0 || location.Y > 600))
      {
        _logger.Error(string.Format("ERROR: While in GUI mode, tried to set mouse position off screen at point: {0}", location));
      }

      if (ShowMouseIndicator)
      {
        // The indicator is placed 8 units left of and above the point.
        _mousePoint[0].Location = new Point(location.X - 8, location.Y - 8);
        if (Verbose) _logger.Debug(string.Format("* UserInput Indicator: {0} world {1}", _mousePoint[0].Location, Cameras.Main.WorldToScreenPoint(Translator.ToVector(_mousePoint[0].Location))));
      }

      if (Verbose) _logger.Debug(string.Format("* SetMousePos: {0}", location));

      // The input expects screen coordinates, so the world point is converted through the main
      // camera first.
      _input.SetMousePosition(GetMouseLocation(location));
    }

    public bool IsMouseButtonPressed(int buttonid = 0)
    {
      return _input.GetMouseButton(buttonid);
    }

    /// <summary>
    /// Releases the button. The click also ends here when the release is forced, or when no watched
    /// sprite took the press.
    /// </summary>
    public void ReleaseMouseButton(int buttonid = 0, bool overrideProcessingFlag = false)
    {
      _input.ReleaseMouseButton(buttonid);
      // A press that no sprite of the click took (a press at a point, or one that missed its
      // sprite: hidden, or under another that takes the press) has no press end to wait for: its
      // release ends it.
      if (overrideProcessingFlag || _pressNotTaken)
      {
        // A forced release clears _pressNotTaken; a normal release leaves it as it is.
        _pressNotTaken &= !overrideProcessingFlag;
        IsProcessingClick = false;
      }
    }

    /// <summary>
    /// With Verbose on, logs the screen positions of the sprite's Location and of Location plus its
    /// width and height.
    /// </summary>
    public void LogSpriteScreenLocation(ISprite sprite)
    {
      if (!Verbose) return;

      UnityEngine.Vector3 v = Translator.ToVector(sprite.Location);
      UnityEngine.Vector3 p = Cameras.Main.WorldToScreenPoint(v);

      // Width and height are added to the world vector before the second conversion, giving the
      // opposite corner.
      v.x += (float)sprite.Width;
      v.y += (float)sprite.Height;

      UnityEngine.Vector3 p2 = Cameras.Main.WorldToScreenPoint(v);

      _logger.Debug(string.Format("* Sprite: {0} TopLeft: {1} BottomRight: {2}", sprite.MediaName, p, p2));
    }

    /// <summary>
    /// Converts a world point to screen space with the main camera and drops the depth component.
    /// </summary>
    public Point GetMouseLocation(Point point)
    {
      UnityEngine.Vector3 v = Translator.ToVector(point);
      UnityEngine.Vector3 screenPoint = Cameras.Main.WorldToScreenPoint(v);
      return new Point(screenPoint.x, screenPoint.y);
    }


    public void ShowSpriteLocation(Activity activity, ISprite sprite)
    {
    }

    /// <summary>
    /// Returns GetCenterPoint with no offsets; the activity is not used.
    /// </summary>
    public Point ShowSpriteCenter(Activity activity, ISprite sprite)
    {
      return GetCenterPoint(sprite);
    }


    public void TraceSprite(Activity activity, ISprite sprite)
    {
    }

    /// <summary>
    /// Center of ScreenRect plus offsets. Example: top-left (100,200), width 50, height 30, no
    /// offsets gives (125,215).
    /// </summary>
    public Point GetCenterPoint(ISprite sprite, float xoffset = 0, float yoffset = 0)
    {
      Point loc = sprite.ScreenRect.TopLeft;

      float x = (float)(loc.X + (sprite.Width / 2)) + xoffset;
      float y = (float)(loc.Y + (sprite.Height / 2)) + yoffset;

      return new Point(x, y);
    }

    /// <summary>
    /// Returns the first clickable sprite hit at the point, scanning Sprites from the end of the
    /// list, or null when none is hit.
    /// </summary>
    private ISprite GetSpriteUnderPoint(Point point)
    {
      for (int i = _lm.Sprites.Count - 1; i >= 0; i--)
      {
        ISprite sprite = _lm.Sprites[i];

        try
        {
          if (sprite.GetType() == typeof(IDrawableGraphic))
          {
            IDrawableGraphic mask = sprite as IDrawableGraphic;
            if (mask != null)
            {
              Point maskPoint = new Point(point.X - mask.X, point.Y - mask.Y);
              mask.ForceDraw(maskPoint);
              maskPoint.X += 1;
              if (mask.IsClickable && mask.ForceDraw(maskPoint))
              {
                mask.Erase();
                return sprite;
              }
            }
          }
          else
          {
            if (sprite.IsClickable && sprite.HitTest(point))
            {
              return sprite;
            }
          }
        }
        catch (System.Exception ex)
        {
          // A sprite whose hit test throws is logged and skipped, and the scan continues with the
          // next one.
          _logger.Info(string.Format("* Warning * - Sprite #({0}) is no longer available on the screen.", i));
          _logger.Info(string.Format("Exception: {0}", ex.Message));
        }
      }

      return null;
    }

    /// <summary>
    /// Builds candidate click points inside the sprite from the flags set in search. Each flag adds
    /// maxSteps points in order: diagonals first, then rows, then columns, with repeated points
    /// dropped. Because i stays below maxSteps, the far edge is never reached. With maxSteps 0 the
    /// loops do not run and the result is empty.
    /// </summary>
    private IEnumerable<Point> GenerateSearchPoints(ISprite s, SearchDirection search, int maxSteps)
    {
      double height = s.Height;
      double width = s.Width;
      double xstep = width / maxSteps;
      double ystep = height / maxSteps;
      List<Point> searchPoints = new List<Point>();

      // The origin sits one unit inside the top-left corner of ScreenRect, after truncation to
      // whole units.
      var orig = new Point((int)s.ScreenRect.TopLeft.X + 1, (int)s.ScreenRect.TopLeft.Y + 1);


      Point p;
      // Example: width 100, height 50, maxSteps 10 give xstep 10 and ystep 5, so DR yields
      // origin+(0,0), origin+(10,5) up to origin+(90,45).
      if ((search & SearchDirection.DR) == SearchDirection.DR)
      {
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + (xstep * i), orig.Y + (ystep * i));
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }

      // DL starts at the bottom-left corner and rises as x grows.
      if ((search & SearchDirection.DL) == SearchDirection.DL)
      {
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + (xstep * i), orig.Y + height - (ystep * i));
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }

      double y;
      // Each V flag adds one row at a fixed fraction of the height, with x stepping across the
      // width.
      if ((search & SearchDirection.V12) == SearchDirection.V12)
      {
        y = height * .125;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + (xstep * i), orig.Y + y);
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }

      if ((search & SearchDirection.V25) == SearchDirection.V25)
      {
        y = height * .25;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + (xstep * i), orig.Y + y);
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }


      if ((search & SearchDirection.V37) == SearchDirection.V37)
      {
        y = height * .375;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + (xstep * i), orig.Y + y);
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }

      if ((search & SearchDirection.V50) == SearchDirection.V50)
      {
        y = height * .5;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + (xstep * i), orig.Y + y);
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }

      if ((search & SearchDirection.V62) == SearchDirection.V62)
      {
        y = height * .625;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + (xstep * i), orig.Y + y);
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }

      if ((search & SearchDirection.V75) == SearchDirection.V75)
      {
        y = height * .75;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + (xstep * i), orig.Y + y);
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }

      if ((search & SearchDirection.V87) == SearchDirection.V87)
      {
        y = height * .875;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + (xstep * i), orig.Y + y);
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }

      double x;
      // Each H flag adds one column at a fixed fraction of the width, with y stepping down the
      // height.
      if ((search & SearchDirection.H12) == SearchDirection.H12)
      {
        x = width * .125;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + x, orig.Y + (ystep * i));
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }
      if ((search & SearchDirection.H25) == SearchDirection.H25)
      {
        x = width * .25;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + x, orig.Y + (ystep * i));
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }
      if ((search & SearchDirection.H37) == SearchDirection.H37)
      {
        x = width * .375;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + x, orig.Y + (ystep * i));
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }
      if ((search & SearchDirection.H50) == SearchDirection.H50)
      {
        x = width * .5;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + x, orig.Y + (ystep * i));
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }
      if ((search & SearchDirection.H62) == SearchDirection.H62)
      {
        x = width * .625;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + x, orig.Y + (ystep * i));
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }
      if ((search & SearchDirection.H75) == SearchDirection.H75)
      {
        x = width * .75;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + x, orig.Y + (ystep * i));
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }
      if ((search & SearchDirection.H87) == SearchDirection.H87)
      {
        x = width * .875;
        for (int i = 0; i < maxSteps; i++)
        {
          p = new Point(orig.X + x, orig.Y + (ystep * i));
          if (!searchPoints.Contains(p)) searchPoints.Add(p);
        }
      }

      // Returns an array, so callers can enumerate the points more than once without re-running
      // the generation.
      return searchPoints.ToArray();
    }

    /// <summary>
    /// Returns the first search point where the top clickable sprite is s itself, or the sentinel
    /// (-1,-1) when no point qualifies.
    /// </summary>
    private Point FindClickPoint(ISprite s, int maxSteps = 10, Activity a = null)
    {
      IEnumerable<Point> searchPoints = GenerateSearchPoints(s, SearchDirection.ALL, maxSteps);

      if (System.Math.Abs(s.Height) < 0) _logger.Warning(string.Format("Sprite Height is 0 (zero) pixels tall: {0}", s));
      if (System.Math.Abs(s.Width) < 0) _logger.Warning(string.Format("Sprite Width is 0 (zero) pixels wide: {0}", s));

      if (Verbose) _logger.Debug(string.Format("Sprite: {0} Clickable: {1} Loc: {2} Height: {3} Width: {4}", s.MediaName, s.IsClickable, s.Location, s.Height, s.Width));

      // Points are tried in generation order, so the diagonals win over rows and columns when
      // several points would hit s.
      foreach (Point p in searchPoints)
      {
        ISprite sprite = GetSpriteUnderPoint(p);

        if (sprite == null)
        {
          if (Verbose) _logger.Info(string.Format("No sprite found under: {0}", p));
          continue;
        }

        if (System.Math.Abs(p.X) < 0 || System.Math.Abs(p.Y) < 0)
        {
          if (Verbose) _logger.Info(string.Format("Skipping Edge Point: {0}", p));
          continue;
        }

        if ((sprite == s) && (s.MediaName.Contains("page_curl") || !sprite.MediaName.Contains("page_curl")))
        {
          if (Verbose) _logger.Debug(string.Format("* Hit Test Returns: {0}", p));
          return p;
        }

        if (Verbose)
        {
          _logger.Debug(string.Format("* Hit Test negitive at: {0} -- {1} is under point", p, sprite.MediaName));
        }

        if (a != null)   // This puts a marker on the screen to show where the search direction had value, for debugging
        {
          // When an activity is given, each miss gets a magenta 1x1 marker that stays in _junk.
          if (!_screenPoints.Contains(p))
          {
            IRectangleSprite rect = a.Factory.RectangleFactory.Create(null);
            rect.Location = p;
            rect.Width = 1.0;
            rect.Height = 1.0;
            rect.SetColor(new Color(255, 0, 255));
            rect.Visible = true;
            _junk.Add(rect);
            _screenPoints.Add(p);
          }
        }
      }
      return new Point(-1, -1);
    }

    /// <summary>
    /// The sprite is optional. Without it, no handlers are attached, so the release clears
    /// IsProcessingClick.
    /// </summary>
    public void ClickOnPoint(Point p, ISprite sprite = null, int mouseButton = 0)
    {
      // The flag is set before subscribing and pressing, so a PressBegan raised by the press
      // itself can clear it.
      _pressNotTaken = true;
      if (sprite != null)
      {
        sprite.PressBegan += sprite_PressBegan;
        sprite.PressMoved += sprite_PressMoved;
        sprite.MoveCompleted += sprite_MoveCompleted;
        sprite.Pressed += sprite_Pressed;
        sprite.PressEnded += sprite_PressEnded;
      }

      if (Verbose)
      {
        WhatsUnderPoint(p);
        _logger.Debug(string.Format("Clicking point: {0}", p));
      }

      // The mouse is moved before the press so the press happens at p.
      SetMousePosition(p);
      IsProcessingClick = true;
      _input.PressMouseButton(mouseButton);  // Forces Touch
    }
    /// <summary>
    /// Clicks a sprite and returns the point used, or (-1,-1) when none was found. In that case
    /// nothing is pressed and no handlers are attached.
    /// </summary>
    public Point ClickOnSprite(ISprite sprite, bool findCenter = false, int buttonid = 0, float xoffset = 0, float yoffset = 0, int maxFindSteps = 10, Activity a = null)
    {
      // The flag is set before the search and cleared again if no point is found. Otherwise it
      // stays set until a PressEnded event clears it, or the release if the sprite never took the
      // press.
      IsProcessingClick = true;
      _pressNotTaken = true;
      if (Verbose) _logger.Debug(string.Format("* sprite: X {0} Y {1} Height {2}  Width {3} Loc {4}", sprite.ScreenX, sprite.ScreenY, sprite.Height, sprite.Width, sprite.Location));

      Point p;

      // findCenter wins over offsets. Nonzero offsets without findCenter are measured from the
      // top-left of ScreenRect. With neither, the point comes from a search.
      if (findCenter)
      {
        p = GetCenterPoint(sprite, xoffset, yoffset);
      }
      else if (System.Math.Abs(xoffset) > 0 || System.Math.Abs(yoffset) > 0)
      {
        Point loc = sprite.ScreenRect.TopLeft;
        p = new Point(loc.X + xoffset, loc.Y + yoffset);
      }
      else
      {
        // The search retries with finer grids. With maxFindSteps 10 it tries 10, then 20, then 100
        // steps per line.
        p = FindClickPoint(sprite, maxFindSteps, a);
        if (p == new Point(-1, -1))
        {
          p = FindClickPoint(sprite, maxFindSteps * 2, a);
        }
        if (p == new Point(-1, -1))
        {
          p = FindClickPoint(sprite, maxFindSteps * 10, a);
        }
      }

      if (p == new Point(-1, -1))
      {
        _logger.Info(string.Format("Unable to find valid click point: {0}", p));
        IsProcessingClick = false;
        return p;
      }

      SetMousePosition(p);
      if (Verbose) WhatsUnderPoint(p);

      // Handlers are attached only once a point is found and before the press, so they see the
      // press events.
      sprite.PressBegan += sprite_PressBegan;
      sprite.PressMoved += sprite_PressMoved;
      sprite.MoveCompleted += sprite_MoveCompleted;
      sprite.Pressed += sprite_Pressed;
      sprite.PressEnded += sprite_PressEnded;

      if (Verbose) _logger.Debug(string.Format("Clicking point: {0}", p));
      _input.PressMouseButton(buttonid);   // Forces Touch

      return p;
    }

    /// <summary>
    /// Starting from the given point, moves down below each clickable text sprite found there,
    /// until no clickable text is under the point. It returns (-1,-1) once Y passes 550; X never
    /// changes.
    /// </summary>
    public Point FindPageTurnClickLocation(Point pageSwipeLocation)
    {
      Point originalSwipeLocation = pageSwipeLocation;
      List<ISprite> tmpUnderPoint = UnderPoint(pageSwipeLocation);
      ISprite tempText = tmpUnderPoint.FirstOrDefault(o => (o.IsClickable && o is IText));
      while (tempText != null)
      {
        // Example: a text at screen Y 40 with height 20 moves the point to Y 70.
        pageSwipeLocation.Y = tempText.ScreenLocation.Y + tempText.Height + 10;
        if (pageSwipeLocation.Y > 550)
          return new Point(-1, -1);
        tmpUnderPoint = UnderPoint(pageSwipeLocation);
        tempText = tmpUnderPoint.FirstOrDefault(o => (o.IsClickable && o is IText));
      }
      return pageSwipeLocation;
    }
    /// <summary>
    /// Runs a page turn over several calls, returning false while it is in progress and true when
    /// it is done. The first call, made while auto.State differs from processState, presses and
    /// sets the state; later calls finish the drag or the click.
    /// </summary>
    public bool PageTurn(ISprite page, Activity activity, IAutomation auto, int processState = -1, int xOffSet = 0, int yOffSet = 0)
    {
      if (activity.IsTouchScreen)
      {
        if (auto.State != processState)
        {
          // On touch screens the press starts near the top-right corner (790 - xOffSet, 10 +
          // yOffSet), moved below any clickable text. The drop spot is x 575 - xOffSet on the same
          // row.
          _walkingPoint = FindPageTurnClickLocation(new Point((790 - xOffSet), (10 + yOffSet)));
          _dropSpot = new Point(575 - xOffSet, _walkingPoint.Y);
          auto.State = processState;
          ClickOnPoint(_walkingPoint);
          return false;
        }

        if (auto.State == processState)
        {
          if (IsProcessingClick)
          {
            // Each call moves the held press 20 units toward the drop spot; on arrival it
            // releases, calls PreviousState and then adds 1 to auto.State.
            if (WalkToPoint(ref _walkingPoint, _dropSpot, 20))   // walk 20 pixels per cycle
            {
              ReleaseMouseButton();
              auto.PreviousState();
              auto.State += 1;
            }
            else
            {
              return false;
            }
          }
          else
          {
            // When the click has already ended, only PreviousState is called and the method
            // reports done.
            auto.PreviousState();
          }
        }
      }
      else
      {
        if (auto.State != processState)
        {
          // Without touch, the press is at (page.Width - 1, 1) when xOffSet is 0; otherwise it is
          // at (page.Width - xOffSet, page.Y + yOffSet).
          _dropSpot = xOffSet == 0 ? new Point(page.Width - 1, 1) : new Point(page.Width - xOffSet, page.Y + yOffSet);
          auto.State = processState;
          ClickOnPoint(_dropSpot);
          return false;
        }

        if (auto.State == processState && IsProcessingClick)
        {
          // The release is forced, because the click ends here whether or not the page took the
          // press.
          ReleaseMouseButton(0, true);
          auto.PreviousState();
          auto.State += 1;
        }
      }
      return true;
    }

    /// <summary>
    /// Unsubscribes itself after the first Pressed event, so it logs only once per subscription.
    /// </summary>
    private void sprite_Pressed(object sender, PressEventArgs e)
    {
      ISprite s = (ISprite)sender;
      if (Verbose) _logger.Debug(string.Format("* Pressed on sprite: {0}", s.MediaName));
      s.Pressed -= sprite_Pressed;
    }
    private void sprite_PressMoved(object sender, PressEventArgs e)
    {
      ISprite s = (ISprite)sender;
      if (Verbose) _logger.Debug(string.Format("* Moving on sprite: {0}", s.MediaName));
    }
    private void sprite_MoveCompleted(object sender, System.EventArgs e)
    {
      ISprite s = (ISprite)sender;
      if (Verbose) _logger.Debug(string.Format("* Move Completed on sprite: {0}", s.MediaName));
      s.MoveCompleted -= sprite_MoveCompleted;
    }
    private void sprite_PressBegan(object sender, PressEventArgs e)
    {
      ISprite s = (ISprite)sender;
      if (Verbose) _logger.Debug(string.Format("* Began Click on sprite: {0}", s.MediaName));
      s.PressBegan -= sprite_PressBegan;
      // The sprite took the press, so its press end ends the click, even where a handler before
      // this one has released the button already.
      if (_pressNotTaken) IsProcessingClick = true;
      _pressNotTaken = false;
    }

    /// <summary>
    /// Ends the click and detaches the press-end, move and move-completed handlers from the sprite
    /// that raised it.
    /// </summary>
    private void sprite_PressEnded(object sender, PressEventArgs e)
    {
      ISprite s = (ISprite)sender;
      s.PressEnded -= sprite_PressEnded;
      if (Verbose) _logger.Debug(string.Format("* Ended Click on sprite: {0}", s.MediaName));

      IsProcessingClick = false;
      s.MoveCompleted -= sprite_MoveCompleted;
      s.PressMoved -= sprite_PressMoved;
    }

    /// <summary>
    /// A char is sent as a one-character string through SendString.
    /// </summary>
    [System.Obsolete("Please use KeyCodes instead.")]
    public void SendKey(char key, KeyboardEvent eventType = KeyboardEvent.Changed)
    {
      SendString(key.ToString(), eventType);
    }

    public void SendKey(KeyCode key, KeyboardEvent eventType = KeyboardEvent.Changed)
    {
      _keyboard.PressKey(key, eventType);
    }

    /// <summary>
    /// Sets the whole string on the automation keyboard with the given event type; without a
    /// keyboard it only logs an error.
    /// </summary>
    public void SendString(string str, KeyboardEvent eventType = KeyboardEvent.Changed)
    {
      if (Verbose) _logger.Info(string.Format("Sending ({0})", str));
      if (_keyboard != null)
      {
        _keyboard.SetString(str, eventType);
      }
      else
      {
        _logger.Error("Keyboad Object is null.  Keyboard functionallity will not work.");
      }
    }

    /// <summary>
    /// True only for a visible graphic whose Location lies in 0 to under 800 by 0 to under 600;
    /// unlike SetMousePosition, these bounds exclude 800 and 600.
    /// </summary>
    public bool IsOnScreen(IGraphic image)
    {
      if (image == null)
      {
        _logger.Warning("IGraphic is null in Automation.Control.IsOnScreen");
        return false;
      }

      if (image.Visible && (image.Location.X >= 0 && image.Location.Y >= 0 && image.Location.X < 800 && image.Location.Y < 600))
      {
        if (Verbose) _logger.Info(string.Format("IGraphic is not on screen. Name: {1} Location: {0} Visible: {2}", image.Location, image.MediaName, image.Visible));
        return true;
      }
      if (Verbose) _logger.Info(string.Format("IGraphic ({0}) is not on screen.", image.MediaName));
      return false;
    }
  }
}
