/*
 * Static math helpers with no state, so every method is a pure function of its arguments. They
 * cover repeatable integer noise, linear interpolation with optional easing curves, and 2D tests
 * for points, circles, rectangles and segments. There are also curve shapes, the Merge step
 * NMButton uses to animate its press scale, colour conversion between packed hex, strings and
 * Unity colours, and modular wrapping. Lerp_ease sends t through one Ease function chosen by enum
 * value and passes the result to Lerp, so the curve shapes the progress between a and b.
 */
using System;
using UnityEngine;

public class NMMath
{
	public const float HALF_PI = Mathf.PI / 2;
	public const float PI = Mathf.PI;

	// Derived noise algorithm that generates a normalized floating point value from an integer
	public static float noise(int x)
	{
		// The same integer always yields the same value. Integer overflow in the expression wraps,
		// which is the C# default for unchecked code, and the 0x7fffffff mask keeps the dividend
		// non-negative so the result never exceeds 1.
		x = (x << 13) ^ x;
		return (float)(1.0 - ((x * (x * x * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0f);
	}
	
	public static float noiseAbs(int x)
	{
		x = (x << 13) ^ x;
		return Mathf.Abs((float)(1.0 - ((x * (x * x * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0f));
	}
	
	public static float noise01(int x)
	{
		x = (x << 13) ^ x;
		// The absolute value is non-negative, and % 1 maps a result of exactly 1 to 0.
		float noise = Mathf.Abs((float)(1.0 - ((x * (x * x * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0f));
		noise %= 1;
		
		// This is for negative numbers b/c we can only represent 0-1
		return (noise < 0) ? noise + 1 : noise;
	}
	
	// Linear Interpolation from a to b at t time
	public static float Lerp(float a, float b, float t)
	{
		// Lerp(10, 20, 0.25) = 10 + 0.25 × 10 = 12.5, and t outside [0,1] extrapolates past a or
		// b.
		return a + t*(b-a);// same as: (1.0f - percent)*p1 + percent*p2;
	}

	public static float Lerp_ease(float a, float b, float t, EaseMethods method)
	{
		float easedT = t;
		
		// An enum value not listed here leaves easedT equal to t, which gives plain linear
		// interpolation.
		switch(method)
		{
			case EaseMethods.easeMethodFixed: easedT = EaseFixed(easedT); break;
			case EaseMethods.easeMethodInQuad: easedT = EaseInQuad(easedT); break;
			case EaseMethods.easeMethodOutQuad: easedT = EaseOutQuad(easedT); break;
			case EaseMethods.easeMethodInOutQuad: easedT = EaseInOutQuad(easedT); break;
			case EaseMethods.easeMethodInCubic: easedT = EaseInCubic(easedT); break;
			case EaseMethods.easeMethodOutCubic: easedT = EaseOutCubic(easedT); break;
			case EaseMethods.easeMethodInOutCubic: easedT = EaseInOutCubic(easedT); break;
			case EaseMethods.easeMethodInQuart: easedT = EaseInQuart(easedT); break;
			case EaseMethods.easeMethodOutQuart: easedT = EaseOutQuart(easedT); break;
			case EaseMethods.easeMethodInOutQuart: easedT = EaseInOutQuart(easedT); break;
			case EaseMethods.easeMethodInQuint: easedT = EaseInQuint(easedT); break;
			case EaseMethods.easeMethodOutQuint: easedT = EaseOutQuint(easedT); break;
			case EaseMethods.easeMethodInOutQuint: easedT = EaseInOutQuint(easedT); break;
			case EaseMethods.easeMethodInSine: easedT = EaseInSine(easedT); break;
			case EaseMethods.easeMethodOutSine: easedT = EaseOutSine(easedT); break;
			case EaseMethods.easeMethodInOutSine: easedT = EaseInOutSine(easedT); break;
			case EaseMethods.easeMethodInExpo: easedT = EaseInExpo(easedT); break;
			case EaseMethods.easeMethodOutExpo: easedT = EaseOutExpo(easedT); break;
			case EaseMethods.easeMethodInOutExpo: easedT = EaseInOutExpo(easedT); break;
			case EaseMethods.easeMethodInCirc: easedT = EaseInCirc(easedT); break;
			case EaseMethods.easeMethodOutCirc: easedT = EaseOutCirc(easedT); break;
			case EaseMethods.easeMethodInOutCirc: easedT = EaseInOutCirc(easedT); break;
			case EaseMethods.easeMethodInElastic: easedT = EaseInElastic(easedT); break;
			case EaseMethods.easeMethodOutElastic: easedT = EaseOutElastic(easedT); break;
			case EaseMethods.easeMethodInBack: easedT = EaseInBack(easedT); break;
			case EaseMethods.easeMethodOutBack: easedT = EaseOutBack(easedT); break;
			case EaseMethods.easeMethodInOutBack: easedT = EaseInOutBack(easedT); break;
			case EaseMethods.easeMethodOutBounce: easedT = EaseOutBounce(easedT); break;
		}

		return Lerp(a, b, easedT);
	}

	public static float Lerp_clamp_ease(float a, float b, float t, EaseMethods method)
	{
		// Clamping first keeps curves such as the quadratics from extrapolating; t = 1.5 is
		// treated as 1 and returns b.
		return Lerp_ease(a, b, Mathf.Clamp01(t), method);
	}

	// Distance from point1 to point2
	public static float calcDistance(float x1, float y1, float x2, float y2)
	{
		float deltaX = x1 - x2;
		float deltaY = y1 - y2;
		
		return Mathf.Sqrt((deltaX*deltaX) + (deltaY*deltaY));
	}
	
	// Distance from point1 to point2 (without the sqrt)
	public static float calcSquaredDistance(float x1, float y1, float x2, float y2)
	{
		// Skips the square root, so it is for comparisons against a squared radius, as in
		// PointIsInsideCircle.
		float deltaX = x1 - x2;
		float deltaY = y1 - y2;
		
		return (deltaX*deltaX) + (deltaY*deltaY);
	}
	
	// Check collisions between circles using squared distances
	public static bool CirclesIntersect(float cx1, float cy1, float cr1, float cx2, float cy2, float cr2)
	{
		float deltaX = cx2 - cx1;
		float deltaY = cy2 - cy1;
		float deltaR = cr1 + cr2;
		// Compares squared lengths. Touching circles do not count: centres 10 apart with radii 4
		// and 6 give 100 < 100, which is false.
		return (deltaX*deltaX + deltaY*deltaY) < (deltaR*deltaR);
	}
	
	// Get the center of a circle from 3 points on the circle
	public static Vector2 CalcCircleCenter(Vector2 a, Vector2 b, Vector2 c)
	{
		float x1 = a.x;
		float y1 = a.y;
		float x2 = b.x;
		float y2 = b.y;
		float x3 = c.x;
		float y3 = c.y;
		
		float xDeltaA = x2 - x1;
		float yDeltaA = y2 - y1;
		float xDeltaB = x3 - x1;
		float yDeltaB = y3 - y1;
		
		float aDeltaAspect = xDeltaA * (x1 + x2) + yDeltaA * (y1 + y2);
		float bDeltaAspect = xDeltaB * (x1 + x3) + yDeltaB * (y1 + y3);
		
		// Zero when the three points are collinear or two coincide, and then Vector2.zero is
		// returned. For (3,1), (1,3), (-1,1) the denominator is 16 and the centre is (1,1).
		float denominator = 2 * (xDeltaA * (y3 - y2) - yDeltaA * (x3 - x2));
		
		if(denominator == 0){
			return Vector2.zero;
		}
		
		float x_center = (yDeltaB * aDeltaAspect - yDeltaA * bDeltaAspect) / denominator;
		float y_center = (xDeltaA * bDeltaAspect - xDeltaB * aDeltaAspect) / denominator;
		
		return new Vector2(x_center, y_center);
	}
	
	public static bool RectAndCircleIntersect(Rect rect, Vector2 circle, float radius)
	{
		// Clamping the centre into the rectangle gives the rectangle's nearest point, so a centre
		// inside the rectangle has distance 0 and intersects for any positive radius.
		float clampX = Mathf.Clamp(circle.x, rect.xMin, rect.xMax);
		float clampY = Mathf.Clamp(circle.y, rect.yMin, rect.yMax);
		
		float distX = circle.x - clampX;
		float distY = circle.y - clampY;
		
		float d2 = distX*distX + distY*distY;
		
		return d2 < (radius * radius);
	}
	
	public static bool RectAndCircleIntersect(float xMin, float xMax, float yMin, float yMax, float cx, float cy, float radius)
	{
		float clampX = Mathf.Clamp(cx, xMin, xMax);
		float clampY = Mathf.Clamp(cy, yMin, yMax);
		
		float distX = cx - clampX;
		float distY = cy - clampY;
		
		float d2 = distX*distX + distY*distY;
		
		return d2 < (radius * radius);
	}
	
	public static bool LineAndCircleIntersect(Vector2 p1, Vector2 p2, float cx, float cy, float radius)
	{
		//More efficient to avoid squareroots
		float deltaX = p2.x - p1.x;
		float deltaY = p2.y - p1.y;
		float a = deltaX*deltaX + deltaY*deltaY;
		float b = 2 * ( deltaX * (p1.x - cx) + deltaY * (p1.y - cy) );
		float c = (p1.x - cx)*(p1.x - cx) + (p1.y - cy)*(p1.y - cy) - radius*radius;
		// Putting p1 + t(p2 − p1) into the circle equation gives a·t² + b·t + c = 0. A
		// non-negative discriminant means the line through p1 and p2 meets the circle, and t is
		// not limited to the segment.
		float d = b*b - 4*a*c;
		
		//A degenerate line or a negative discriminant means no intersection
		if(a <= 0.0000001 || d < 0){
			return false;
		}
		
		//Since we're not using the roots of the discriminant, we can just check less than 0 for no intersection
		return true;
	}

	public static bool LinesIntersect(
		float line1xb,
		float line1yb,
		float line1xe,
		float line1ye,
		float line2xb,
		float line2yb,
		float line2xe,
		float line2ye,
		ref Vector2 intersection)
	{
		// A and B are each point's fraction along segment 1 and segment 2, and a zero denominator
		// means the segments are parallel.
		float denominator = (line2ye - line2yb)*(line1xe - line1xb) - (line2xe - line2xb)*(line1ye - line1yb);
		float numerator1 = (line2xe - line2xb)*(line1yb - line2yb) - (line2ye - line2yb)*(line1xb - line2xb);
		float numerator2 = (line1xe - line1xb)*(line1yb - line2yb) - (line1ye - line1yb)*(line1xb - line2xb);
		
		if(denominator == 0){
			// Both numerators zero means the segments lie on one line. The method then returns
			// whether their ranges overlap and leaves intersection unchanged.
			return numerator1 == 0 && numerator2 == 0
				&& Mathf.Max(Mathf.Min(line1xb, line1xe), Mathf.Min(line2xb, line2xe)) <= Mathf.Min(Mathf.Max(line1xb, line1xe), Mathf.Max(line2xb, line2xe))
				&& Mathf.Max(Mathf.Min(line1yb, line1ye), Mathf.Min(line2yb, line2ye)) <= Mathf.Min(Mathf.Max(line1yb, line1ye), Mathf.Max(line2yb, line2ye));
		}
		
		float A = numerator1 / denominator;
		float B = numerator2 / denominator;
		
		// 0 <= A <= 1, 0 <= B <= 1 is true then we can calculate the intersection point
		if(A >= 0 && A <= 1 && B >= 0 && B <= 1){
			// The point is taken along segment 1. For (0,0)–(2,2) and (0,2)–(2,0), A = B = 0.5,
			// which gives (1,1).
			intersection.x = line1xb + A * (line1xe - line1xb);
			intersection.y = line1yb + A * (line1ye - line1yb);
			return true;
		}

		return false;
	}

	// Does not set a ref intersection; just checks whether the two line segments intersect
	public static bool LinesIntersect(
		float line1xb,
		float line1yb,
		float line1xe,
		float line1ye,
		float line2xb,
		float line2yb,
		float line2xe,
		float line2ye)
	{
		float denominator = (line2ye - line2yb)*(line1xe - line1xb) - (line2xe - line2xb)*(line1ye - line1yb);
		float numerator1 = (line2xe - line2xb)*(line1yb - line2yb) - (line2ye - line2yb)*(line1xb - line2xb);// A
		float numerator2 = (line1xe - line1xb)*(line1yb - line2yb) - (line1ye - line1yb)*(line1xb - line2xb);// B
		
		// For a general line segment:
		// A = ((C.y-A.y)(D.x-C.x)-(C.x-A.x)(D.y-C.y))/((D.y-C.y)(B.x-A.x)-(D.x-C.x)(B.y-A.y))
		// B = ((C.y-A.y)(B.x-A.x)-(C.x-A.x)(B.y-A.y))/((D.y-C.y)(B.x-A.x)-(D.x-C.x)(B.y-A.y))
		// LineSegment A is points (A, B); B is points (C, D);
		// OR - more directly; (x1, y1) = A; (x2, y2) = B; (x3, y3) = C; (x4, y4) = D;
		
		if(denominator == 0){
			// Parallel segments: the overload with an intersection point tells whether they overlap
			Vector2 unused = Vector2.zero;
			return LinesIntersect(line1xb, line1yb, line1xe, line1ye, line2xb, line2yb, line2xe, line2ye, ref unused);
		}
		
		float A = numerator1 / denominator;
		float B = numerator2 / denominator;
		
		// 0 <= A <= 1, 0 <= B <= 1 is true then the segments intersect
		if(A >= 0 && A <= 1 && B >= 0 && B <= 1){
			return true;
		}
		
		return false;
	}

	public static bool LinesIntersect(
		Vector2 line1b,
		Vector2 line1e,
		Vector2 line2b,
		Vector2 line2e)
	{
		return LinesIntersect(line1b.x, line1b.y, line1e.x, line1e.y, line2b.x, line2b.y, line2e.x, line2e.y);
	}

	public static bool PointIsInsideCircle(Vector2 point, float cx, float cy, float radius)
	{
		return NMMath.PointIsInsideCircle(point.x, point.y, cx, cy, radius);
	}

	public static bool PointIsInsideCircle(float px, float py, float cx, float cy, float radius)
	{
		// Inclusive (≤), so a point exactly on the circle counts, unlike the strict test in
		// CirclesIntersect.
		return NMMath.calcSquaredDistance(px, py, cx, cy) <= (radius*radius);
	}
	
	public static float DegreesToRadians(float angle)
	{
		// 90 becomes π/2.
		return (angle/180)*PI;
	}
	
	public static float RadiansToDegrees(float angle)
	{
		return (angle/PI)*180;
	}
	
	public static float CalcAngleFromVector(Vector2 v)
	{
		// Atan2 takes y first and returns radians in (−π, π], so (0,1) gives π/2.
		return Mathf.Atan2(v.y, v.x);
	}
	
	public static float S_curve(float t)
	{
		// 3t² − 2t³ gives 0, 0.5 and 1 at t = 0, 0.5 and 1, with zero slope at both ends.
		return t*t*(3.0f - 2.0f*t);
	}

	// [0,1] curve on y-axis
	public static float C_curve(float t)
	{
		// Rises from 0 at t = 0 to 1 at t = 0.5 and back to 0 at t = 1.
		return Mathf.Sin(t*NMMath.PI);
	}

	// signmoid curve (normalized to -1 and 1 on x)
	public static float Sig_curve(float t)
	{
		// Gives 0 at t = 0 and tends to ±1. At t = 1 it is about 0.987.
		return (2.0f / (1.0f + Mathf.Exp(-5*t))) - 1;
	}

	/// <summary>
	/// Moves by at most speed toward destValue and clamps at the target, so it never overshoots:
	/// Merge(1.0, 0.9, 0.08) gives 0.92 and the next call gives 0.9. Speed is expected to be
	/// positive.
	/// </summary>
	public static float Merge(float currentValue, float destValue, float speed)
	{
		if(currentValue == destValue){
			return currentValue;
		}else{
			if(currentValue < destValue){
				currentValue += speed;
				if(currentValue > destValue){
					currentValue = destValue;
				}
				
			}else{
				currentValue -= speed;
				if(currentValue < destValue){
					currentValue = destValue;
				}
			}
			
			return currentValue;
		}
	}

	public static float EaseFixed(float x)// Always stays at the start value
	{
		// Lerp_ease with this curve always returns a.
		return 0.0f;
	}
	
	public static float EaseInQuad(float x)
	{
		return x*x;
	}
	
	public static float EaseOutQuad(float x)
	{
		// Equals 2x − x², so 0.5 becomes 0.75.
		return -x * (x - 2);
	}

	public static float EaseInOutQuad(float x)
	{
		// The In-Out curves double x and use the In curve for the first half and the mirrored Out
		// curve for the second. For 0.75, x2 = 1.5 gives 0.875.
		float x2 = x*2.0f;
		
		if(x2 < 1.0f){
			return (0.5f*x2*x2);
		}
		
		return -0.5f*((x2 - 1.0f)*(x2 - 3.0f) - 1);
	}
	
	public static float EaseInCubic(float x)
	{
		return x*x*x;
	}
	
	public static float EaseOutCubic(float x)
	{
		x -= 1; 
		return x*x*x + 1;
	}
	
	public static float EaseInOutCubic(float x)
	{
		x*= 2;
		if(x < 1){
			return 0.5f*x*x*x;
		}
		
		x-= 2;
		return 0.5f*(x*x*x + 2);
	}
	
	public static float EaseInQuart(float x)
	{
		return x*x*x*x;
	}
	
	public static float EaseOutQuart(float x)
	{
		x -= 1;
		return -(x*x*x*x - 1);
	}
	
	public static float EaseInOutQuart(float x)
	{
		x*= 2.0f;
		if(x < 1.0f){
			return 0.5f*x*x*x*x;
		}
		
		x-= 2;
		return -0.5f*(x*x*x*x - 2);
	}
	
	public static float EaseInQuint(float x)
	{
		return x*x*x*x*x;
	}
	
	public static float EaseOutQuint(float x)
	{
		x -= 1;
		return x*x*x*x*x + 1;
	}
	
	public static float EaseInOutQuint(float x)
	{
		x*= 2.0f;
		if(x < 1.0f){
			return 0.5f*x*x*x*x*x;
		}
		
		x-= 2.0f;
		return 0.5f*(x*x*x*x*x + 2);
	}
	
	public static float EaseInSine(float x)
	{
		return -Mathf.Cos(x*NMMath.HALF_PI) + 1.0f;
	}
	
	public static float EaseOutSine(float x)
	{
		return Mathf.Sin(x*NMMath.HALF_PI);
	}
	
	public static float EaseInOutSine(float x)
	{
		return -0.5f*(Mathf.Cos(NMMath.PI*x) - 1.0f);
	}
	
	public static float EaseInExpo(float x)
	{
		return Mathf.Pow(2, 10*(x - 1));
	}
	
	public static float EaseOutExpo(float x)
	{
		return -Mathf.Pow(2, -10*x) + 1.0f;
	}
	
	public static float EaseInOutExpo(float x)
	{
		x*= 2.0f;
		if(x < 1.0f){
			return 0.5f*Mathf.Pow(2, 10*(x - 1));
		}
		
		x -= 1.0f;
		return 0.5f*(-Mathf.Pow(2, -10*x) + 2);
	}
	
	public static float EaseInCirc(float x)
	{
		return -Mathf.Sqrt(1 - x*x) + 1;
	}
	
	public static float EaseOutCirc(float x)
	{
		return Mathf.Sqrt(1 - (x - 1)*(x - 1));
	}
	
	public static float EaseInOutCirc(float x)
	{
		x *= 2;
		if(x < 1){
			return -0.5f*(Mathf.Sqrt(1 - x*x) - 1);
		}
		
		x -= 2;
		return 0.5f*(Mathf.Sqrt(1 - x*x) + 1);
	}
	
	public static float EaseInElastic(float x)
	{
		float x2 = x - 1;
		// The In and Out elastic curves swing above and below their end value with shrinking
		// amplitude before settling.
		return -Mathf.Pow(2, 10*x2) * Mathf.Sin((x2 - 0.075000174f)*2*NMMath.PI/0.3f);
	}
	
	public static float EaseOutElastic(float x)
	{
		return (Mathf.Pow(2, -10*x)
		        * Mathf.Sin((x - 0.075000174f)*2*NMMath.PI/0.3f) + 1.0f);
	}
	
	public static float EaseInBack(float x)
	{
		float c1 = 1.70158f;
		float c3 = c1 + 1;
		
		// Dips below 0 before rising to 1, e.g. 0.5 gives about −0.088; EaseOutBack overshoots
		// above 1 in the same way.
		return x * x * (c3 * x - c1);
	}
	
	public static float EaseOutBack(float x)
	{
		float c1 = 1.70158f;
		float c3 = c1 + 1;
		
		x -= 1;
		return x * x * (c3 * x + c1) + 1;
	}
	
	public static float EaseInOutBack(float x)
	{
		float c2 = 2.5949f;
		
		x *= 2;
		if(x < 1){
			return 0.5f * (x * x * ((c2 + 1) * x - c2));
		}
		
		x -= 2;
		return 0.5f * (x * x * ((c2 + 1) * x + c2)) + 1;
	}

	public static float EaseOutBounce(float x)
	{
		// Four parabolic arcs, each peaking higher than the last. The final arc ends at exactly 1
		// when x = 1.
		if(x < (1/2.75f)){
			return 7.5625f*x*x;
		}else if(x < (2/2.75f)){
			x -= (1.5f/2.75f);
			return 7.5625f*x*x + 0.75f;
		}else if(x < (2.5f/2.75f)){
			x -= (2.25f/2.75f);
			return 7.5625f*x*x + 0.9375f;
		}
		
		x -= (2.625f/2.75f);
		return 7.5625f*x*x + 0.984375f;
	}
	
	// This method takes hex color and returns a Unity Color
	public static Color GetColorFromHex(uint hex)
	{
		// Reads 0xRRGGBB. For 0xFF8000, red is 255, green 128 and blue 0, giving (1, 0.502, 0)
		// with alpha 1.
		uint red = (hex >> 16);
		uint remainder = (hex - (red << 16));
		uint green = (remainder >> 8);
		uint blue = (remainder - (green << 8));
		
		return new Color(red / 255.0f, green / 255.0f, blue / 255.0f);
	}
	
	// This method mixes two hex colors and returns the in-between mixed result as a Unity Color `progress` is between 0-1
	public static Color MixColors(uint hex1, uint hex2, float progress)
	{
		Color color1 = GetColorFromHex(hex1);
		Color color2 = GetColorFromHex(hex2);
		
		return Color.Lerp(color1, color2, progress);
	}

	// This method takes a Unity Color32 and returns a hex color string
	public static string ColorToHex(Color32 color, string prefix = "#")
	{
		string hex = prefix + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		
		// Alpha is written only when below 255, so (255,128,0,255) gives "#FF8000" and alpha 128
		// gives "#FF800080".
		if(color.a < 255){
			hex += color.a.ToString("X2");
		}
		
		return hex;
	}
	
	public static Color HexToColor(string hex)
	{
		// Both prefixes are stripped, then six hex digits are read as RRGGBB and two more as alpha
		// when present. "#FF8000" gives Color32(255,128,0,255), converted to a Color on return.
		hex = hex.Replace("0x", String.Empty);
		hex = hex.Replace("#", String.Empty);

		byte a = 255, r = 255, g = 255, b = 255;
		r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		
		if(hex.Length == 8){
			a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
		}
		
		return new Color32(r, g, b, a);
	}

	// Wram a value between 0 - range
	public static int Wrap(int input, int range)
	{
		// The modulus of a negative input is negative, so range is added once and the modulus
		// taken again
		return ((input % range + range) % range);
	}
	
	/// <summary>
	/// Wrap(−0.5, 2) computes (−0.5 + 2) % 2 = 1.5, and the int version gives Wrap(−1, 10) = 9.
	/// </summary>
	public static float Wrap(float input, float range)
	{
		// The modulus of a negative input is negative, so range is added once and the modulus
		// taken again
		return ((input % range + range) % range);
	}
}
