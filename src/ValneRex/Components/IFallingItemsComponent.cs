/*
 * Declares a disposable component that drops items on screen and counts correct and incorrect
 * clicks on them. It raises an event for each kind of click and raises OnCompleted. Initialize
 * takes the media set, background and foreground media names and the coordinate bounds, and
 * returns WaitEvent objects. StartFall takes no arguments, so it relies on state already set
 * through Initialize and the settable properties.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IFallingItemsComponent : IDisposable
    {
        event EventHandler<FallingItemsEventArgs> OnCorrectAnswerClicked;

        event EventHandler<FallingItemsEventArgs> OnIncorrectAnswerClicked;

        event EventHandler<FallingItemsEventArgs> OnCompleted;

        Color DimmedColor { get; }

        Color InitialColor { get; }

        /// <summary>
        /// These index and list members are exposed read-only under underscore-prefixed names.
        /// </summary>
        int _clickableAreaIndex { get; }

        int _foregroundIndex { get; }

        List<int> _currentFalling { get; }

        List<int> _notFalling { get; }

        Point MaxCoordinates { get; set; }

        Point MinCoordinates { get; set; }

        int XOffset { get; set; }

        int YOffset { get; set; }

        List<ISprite> FallingItems { get; }

        int NumOfEach { get; set; }

        int CorrectClicks { get; set; }

        int IncorrectClicks { get; set; }

        List<string> CorrectNames { get; set; }

        int TargetAmount { get; set; }

        int FallingSpeed { get; set; }

        /// <summary>
        /// Only the media set, both media name lists and the two coordinate bounds are required.
        /// The defaults are: clickableArea false, dropSpeed 2500, targetAmount 20, numOfEach 1,
        /// timeBetweenItems 1000, maxItemsBetweenCorrects 5, zero for height, width and offsets,
        /// and null for the optional name and position lists.
        /// </summary>
        WaitEvent[] Initialize(IMediaSet mediaSet,
                                       List<string> backgroundMediaNames,
                                       List<string> foregroundMediaNames,
                                       Point minCoordinates, 
                                       Point maxCoordinates, 
                                       bool clickableArea = false,
                                       int dropSpeed = 2500,
                                       int targetAmount = 20,
                                       int numOfEach = 1,
                                       int timeBetweenItems = 1000,
                                       List<string> correctNames = null, 
                                       int height = 0, 
                                       int width = 0, 
                                       int xOffset =0,
                                       int yOffset = 0,
                                       List<string> foregroundActualNames = null,
                                       int maxItemsBetweenCorrects = 5,
                                       List<int> xPositions = null

                                       );

        void StartFall();

        bool CorrectAnswersFade { get; set; }

        void ChangeParentTo(ISprite parentSprite);

        /// <summary>
        /// useColor defaults to false, while rectColor must always be passed.
        /// </summary>
        void SetClickableArea(int width, int height, Point position, Color rectColor, bool useColor = false);

        void SetForegroundAreaContainer(int width, int height, Point pos);

        void SetFontSize(int size);

        void CenterTextOnRectangle();

        void SetForegroundPosition(Point pos);

        /// <summary>
        /// speed defaults to 1000.
        /// </summary>
        void FadeOut(int speed = 1000);

    }
}
