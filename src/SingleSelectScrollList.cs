/*
 * Draws a list of IListSelectable items as 20-pixel buttons inside a scroll view and returns
 * whichever one is selected, after any click this GUI pass. The caller holds the selection and
 * passes it back in each frame. The instance remembers only the scroll offset and the layout and
 * styles, so one instance should be kept per list across frames. The shorter DrawList overloads
 * default mode to 0 and drop the changed flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class SingleSelectScrollList
{
	public Rect boundingRect;

    private float paddingBetweenButtons = 2;
    /// <summary>
    /// Carried from one call to the next so the scroll position lasts across frames.
    /// </summary>
    private Vector2 scrollVec;
    public GUIStyle unselectedButtonStyle;
    public GUIStyle selectedButtonStyle;

    public SingleSelectScrollList( Rect bRect, float vertPadding, GUIStyle unselectedBtnStyle, GUIStyle selectedBtnStyle )
    {
        this.boundingRect = bRect;
        this.paddingBetweenButtons = vertPadding;
        this.scrollVec = Vector2.zero;
        this.unselectedButtonStyle = unselectedBtnStyle;
        this.selectedButtonStyle = selectedBtnStyle;
    }

    public SingleSelectScrollList( Rect bRect ) : this( bRect, 2, null, null )
    {
    }

    public SingleSelectScrollList( Rect bRect, float vertPadding ) : this( bRect, vertPadding, null, null )
    {
    }

    public IListSelectable DrawList( List<IListSelectable> objectList, IListSelectable currentlySelected,
                                     int mode, out bool changed )
    {
        changed = false;

        if( objectList == null )
        {
            // A null list draws nothing and gives null, with changed false, no matter what
            // currentlySelected was.
            return null;
        }

        // Height of the buttons with padding between them only; 5 items with padding 2 give 108.
        float contentsHeight = ( 20 * objectList.Count ) + ( this.paddingBetweenButtons * ( objectList
                                                                                               .Count - 1 ) );
        // When the buttons are taller than the box, they are narrowed by the scrollbar width plus
        // one so the vertical scrollbar doesn't cover them.
        float contentsWidth = contentsHeight > this.boundingRect.height
                                 ? this.boundingRect.width
                                   - GUI.skin.verticalScrollbar.fixedWidth - 1
                                 : this.boundingRect.width;

        // Counts padding after every button, so 5 items with padding 2 make a 110-pixel scroll
        // area.
        float innerRectHeight = ( objectList.Count * ( 20 + this.paddingBetweenButtons ) );

        GUI.Box( this.boundingRect, string.Empty );

        // draw the scrolable area
        this.scrollVec = GUI.BeginScrollView( this.boundingRect, this.scrollVec,
                                              new Rect( 0, 0, contentsWidth, innerRectHeight ) );

        float currentVerticalPos = 0.0f;
        // With no style given, both states use GUI.skin.button and the selected item looks like
        // the rest.
        GUIStyle tmpUnselectedStyle = this.unselectedButtonStyle == null
                                             ? GUI.skin.button
                                             : this.unselectedButtonStyle;
        GUIStyle tmpSelectedStyle = this.selectedButtonStyle == null
                                           ? GUI.skin.button
                                           : this.selectedButtonStyle;

        for( int i = 0; i < objectList.Count; i++ )
        {
            IListSelectable curObj = objectList[i];
            if( GUI.Button( new Rect( 0, currentVerticalPos, contentsWidth, 20 ),
                            curObj.GetListSelectableString( mode ),
                            currentlySelected == curObj ? tmpSelectedStyle : tmpUnselectedStyle ) )
            {
                // A click only swaps the local copy; the caller sees it in the return value.
                currentlySelected = curObj;
                changed = true;
            }

            currentVerticalPos += this.paddingBetweenButtons + 20;
        }

        GUI.EndScrollView();

        return currentlySelected;
    }

    public IListSelectable DrawList( List<IListSelectable> objectList, IListSelectable currentlySelected,
                                     int mode )
    {
        bool changed;
        return this.DrawList( objectList, currentlySelected, mode, out changed );
    }

    public IListSelectable DrawList( List<IListSelectable> objectList, IListSelectable currentlySelected )
    {
        return this.DrawList( objectList, currentlySelected, 0 );
    }

    public IListSelectable DrawList( List<IListSelectable> objectList, IListSelectable currentlySelected,
                                     out bool changed )
    {
        return this.DrawList( objectList, currentlySelected, 0, out changed );
    }
}
