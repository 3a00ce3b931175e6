/*
 * Holds one icon size option: a pixel width and height, a flag for default use, and two tuning
 * values, with a parameterless form that gives a 16x16 entry.
 */
using System;

using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.MicroStation.Templates.Support;
using System.Windows.Forms;

using TemplateSupport = Bentley.MicroStation.Templates.Support;

namespace Bentley.MicroStation.Templates.Support
	{
	public class IconSizeInfo
		{
		public int Width;
		public int Height;
		public bool UseByDefault;
		public double MaxVectorPct;
		public double HeightWidthFilter;

		public IconSizeInfo(int width,int height, bool useByDefault,double maxVector, double filter)
			{
			Width = width;
			Height = height;
			UseByDefault = useByDefault;
			MaxVectorPct = maxVector;
			HeightWidthFilter = filter;
			}

		public IconSizeInfo()
			{
			Height = 16;
			Width = 16;
			UseByDefault = false;
			MaxVectorPct = 0.16;
			HeightWidthFilter = 1.0;
			}

		public override string ToString()
			{
			// The text is width then height, so an entry 24 wide and 16 high prints as "24x16".
			return String.Format("{0}x{1}", Width, Height);
			}
		};
	}
