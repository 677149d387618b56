/*
 * Writes a transition target kind, Period or Group, as text on an XmlWriter. Period is tested
 * first, then Group, and any other value throws before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class TransitionTargetKindWriter
	{
		public static void WriteTransitionTargetKind(XmlWriter writer, TransitionTargetKindType value)
		{
			TransitionTargetKindType transitionTargetKindType = value;
			if (transitionTargetKindType != TransitionTargetKindType.Period)
			{
				if (transitionTargetKindType != TransitionTargetKindType.Group)
				{
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				}
				writer.WriteValue("Group");
				return;
			}
			else
			{
				writer.WriteValue("Period");
				return;
			}
		}
	}
}
