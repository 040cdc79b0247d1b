using UnityEngine;

public class UniqueColorGenerator : MonoBehaviour
{
    #region debug
    private const bool PRINT_DEBUG = true;
    #endregion

    public static Color[] GenerateNUniqueColors( int n )
    {
        Color[] colors = new Color[n];
        float hueOffset = 180;
        float hue = 0;

        if( n > 0 )
        {
            // red
            colors[0] = ColorFromHSV( 0, 1, 1 );
        }

        // Split the hues in half, on each iteration. We'll step to 180,
        // then all the doubles back and forwards through this color wheel.
        // The idea is to seem visually different as quickly as possible,
        // rather than relying on just an M number of colors across the color
        // wheel.
        hue = -180;
        for( int i = 1; i < n; i++ )
        {
            hue += hueOffset * 2;
            if( hue > 360 )
            {
                hueOffset /= 2;
                hue -= 360 + hueOffset;
            }

            colors[i] = ColorFromHSV( hue, 1, 1 );
        }

        Debug.Log( "UniqueColorGenerator: Dumping Colors" );
        for( int i = 0; i < colors.Length; i++ )
        {
            Debug.Log( ( string.Format( "colors[{0}] = {1}", i, colors[i] ) ) );
        }

        return colors;
    }

    public static Color ColorFromHSV( float hue, float saturation, float value )
    {
        int hi = (int) Mathf.Floor( hue / 60 ) % 6;
        double f = ( hue / 60 ) - Mathf.Floor( hue / 60 );

        value = value * 255;
        int v = (int) value;
        int p = (int) ( value * ( 1 - saturation ) );
        int q = (int) ( value * ( 1 - ( f * saturation ) ) );
        int t = (int) ( value * ( 1 - ( ( 1 - f ) * saturation ) ) );

        if( hi == 0 )
            return ColorFromArgb( 255, v, t, p );
        else if( hi == 1 )
            return ColorFromArgb( 255, q, v, p );
        else if( hi == 2 )
            return ColorFromArgb( 255, p, v, t );
        else if( hi == 3 )
            return ColorFromArgb( 255, p, q, v );
        else if( hi == 4 )
            return ColorFromArgb( 255, t, p, v );
        else
            return ColorFromArgb( 255, v, p, q );
    }

    public static Color ColorFromArgb( int alpha, int red, int green, int blue )
    {
        return new Color( (float) red / (float) 255,
                          (float) green / (float) 255,
                          (float) blue / (float) 255,
                          (float) alpha / (float) 255 );
    }
}
