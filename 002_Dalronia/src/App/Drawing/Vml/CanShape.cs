/*
 * Presets shape type 130 as filled with the standard fill, with a closed path on a 0-21600 grid,
 * four vertex points and a text rectangle from x 3600 to 17997.
 */
namespace App.Drawing.Vml
{
    [ShapeType(130u)]
    class CanShape : ShapeBase
    {
        public CanShape()
        {
            base.Filled = true;
            base.FillType = ShapeBase.DefaultSettings.Standard;
            base.Path = "m3600,21597c2662,21202,1837,20075,1087,18440,487,16240,75,13590,,10770,75,8007,487,5412,1087,3045,1837,1465,2662,337,3600,l21597,v-937,337,-1687,1465,-2512,3045c18485,5412,18072,8007,17997,10770v75,2820,488,5470,1088,7670c19910,20075,20660,21202,21597,21597xe";
            base.Vertices = "10800,0;0,10800;10800,21600;17997,10800";
            base.TextRect = "3600,0,17997,21600";
        }
    }
}
