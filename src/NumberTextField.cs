/*
 * Draws a one-line IMGUI text box bound to a float or int and reports whether the value changed.
 * While the box has keyboard focus, unparsable text (such as "" or "-") leaves the value untouched
 * so the user can keep typing. Once focus leaves, unparsable text becomes 0, passed through the
 * optional constraint. The int version also rewrites the text to match the value. The static Clamp
 * helpers build the usual constraint.
 */
using System;
using UnityEngine;

public class NumberTextField
{
    /// <summary>
    /// Shared counter that gives each instance its own control name, so focus can be checked per
    /// field.
    /// </summary>
    private static int NEXT_ID;

    private int id;
    private string text;

    public NumberTextField()
    {
        this.id = ++NEXT_ID;
        this.text = string.Empty;
    }

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public bool Draw( Rect drawRect, ref float currentVal )
    {
        return this.Draw( drawRect, ref currentVal, null );
    }

    public bool Draw( Rect drawRect, ref float currentVal, Func<float, float> constrainFloat )
    {
        float prevVal = currentVal;

        string controlName = "NumberTextField:" + this.id;
        // The name applies to the TextField drawn next in this branch, which lets
        // GetNameOfFocusedControl tell whether this field has focus.
        GUI.SetNextControlName( controlName );
        if( GUI.GetNameOfFocusedControl().Equals( controlName ) )
        {
            this.text = GUI.TextField( drawRect, this.text );
            try
            {
                // Convert.ToSingle parses with the current culture; an exception leaves currentVal
                // as it was, and the empty catch is what keeps half-typed input from resetting it.
                currentVal = Convert.ToSingle( this.text );
                if( constrainFloat != null )
                {
                    currentVal = constrainFloat( currentVal );
                }
            }
            catch( Exception )
            {
            }
        }
        else
        {
            // Unlike the int version, the float text is never rewritten, so it may show something
            // other than the value.
            this.text = GUI.TextField( drawRect, this.text );
            try
            {
                currentVal = Convert.ToSingle( this.text );
                if( constrainFloat != null )
                {
                    currentVal = constrainFloat( currentVal );
                }
            }
            catch( Exception )
            {
                if( constrainFloat != null )
                {
                    // Even the fallback goes through the constraint; with Clamp(1, 5) bad text
                    // gives 1.
                    currentVal = constrainFloat( 0 );
                }
                else
                {
                    currentVal = 0;
                }
            }
        }

        // Exact float comparison: any change, however small, counts.
        return currentVal != prevVal;
    }

    public bool Draw( Rect drawRect, ref int currentVal )
    {
        return this.Draw( drawRect, ref currentVal, null );
    }

    public bool Draw( Rect drawRect, ref int currentVal, Func<int, int> constrainInt )
    {
        int prevVal = currentVal;

        string controlName = "NumberTextField:" + this.id;
        GUI.SetNextControlName( controlName );
        if( GUI.GetNameOfFocusedControl().Equals( controlName ) )
        {
            this.text = GUI.TextField( drawRect, this.text );
            try
            {
                currentVal = Convert.ToInt32( this.text );
                if( constrainInt != null )
                {
                    currentVal = constrainInt( currentVal );
                }
            }
            catch( Exception )
            {
            }
        }
        else
        {
            this.text = GUI.TextField( drawRect, this.text );
            try
            {
                currentVal = Convert.ToInt32( this.text );
                if( constrainInt != null )
                {
                    currentVal = constrainInt( currentVal );
                }
            }
            catch( Exception )
            {
                if( constrainInt != null )
                {
                    currentVal = constrainInt( 0 );
                }
                else
                {
                	currentVal = 0;
                }
            }

            // Only while unfocused is the text reset to the value; with Clamp(0, 10), "15" turns
            // into "10" once focus leaves, but stays "15" while focused.
            this.text = currentVal.ToString();
        }

        return currentVal != prevVal;
    }

    /// <summary>
    /// Captures min and max; the Mathf.Clamp overload is picked by the argument type.
    /// </summary>
    public static Func<float, float> Clamp( float min, float max )
    {
        return x => Mathf.Clamp( x, min, max );
    }

    public static Func<int, int> Clamp( int min, int max )
    {
        return x => Mathf.Clamp( x, min, max );
    }
}
