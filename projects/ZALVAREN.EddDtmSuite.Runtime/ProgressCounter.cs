/*
 * Computes job progress as a percent and a message. Steps are registered with a weight. calculate
 * splits the range from StartPerc to EndPerc among them by weight, giving each step an offset and
 * a width, and reruns after every change. GetProgressInfo maps a step and a fraction done to a
 * ProgressInfo, which clamps the percent to 0..100 and can be sent as XML.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Klasse um den Fortschritt in Prozent und einer Meldung auszugeben.
	/// </summary>
	[Serializable()]
	public class ProgressInfo
	{
		private CommJob.JobTypes	jobType = CommJob.JobTypes.undefined;
		private string				message = string.Empty;
		private int					percent = 0;
		private bool				show = false;
		private string				additionalInformation = string.Empty;

		public ProgressInfo()
		{
			this.jobType = CommJob.JobTypes.undefined;
			this.message = string.Empty;
			this.Percent = 0;
			this.show = false;
			this.additionalInformation = string.Empty;
		}

		public ProgressInfo(CommJob.JobTypes jobType, string message, int percent, bool show)
		{
			this.jobType = jobType;
			this.message = message;
			// Assigned through the property so a value like 150 is stored as 100.
			this.Percent = percent;
			this.show = show;
			this.additionalInformation = string.Empty;
		}

		[XmlAttribute()]
		public CommJob.JobTypes JobType
		{
			get { return jobType; }
			set { jobType = value; }
		}

		[XmlAttribute()]
		public string Message
		{
			get { return message; }
			set { message = value; }
		}

		[XmlAttribute()]
		public int Percent
		{
			get { return percent; }
			set {
				percent = value;

				if (percent > 100)
					percent = 100;

				if (percent < 0)
					percent = 0;
			}
		}

		[XmlAttribute()]
		public bool Show
		{
			get { return show; }
			set { show = value; }
		}

		[XmlAttribute()]
		public string AdditionalInformation
		{
			get { return additionalInformation; }
			set { additionalInformation = value; }
		}

		public string Serialize()
		{
			XmlSerializer ser = new XmlSerializer(typeof(ProgressInfo));
			StringWriter wr = new StringWriter();
			ser.Serialize(wr, this);
			return wr.ToString();
		}

		public static ProgressInfo DeSerialize(string content)
		{
			XmlSerializer ser = new XmlSerializer(typeof(ProgressInfo));
			StringReader rd = new StringReader(content);
			return (ProgressInfo)ser.Deserialize(rd);
		}
	}

	/// <summary>
	/// Diese Klasse dient zur automatischen Ermittlung der Fortschrittsprozente
	/// eines Jobs. Es müssen zuerst die einzelnen Schritte mit einer Gewichtung
	/// eingegeben werden. In einem Funktionsaufruf kann dann ein Schritt und ein
	/// Schritt-Fortschritt angegeben werden und es wird ein zugehöriges Objekt von
	/// der Klasse ProgressInfo zurück gegeben.
	/// </summary>
	public class ProgressCounter
	{
		private ArrayList steps;
		private int startPerc;
		private int endPerc;

		public ProgressCounter()
		{
			steps = new ArrayList();
			startPerc = 0;
			endPerc = 100;
		}

		public int StartPerc
		{
			get
			{
				return this.startPerc;
			}
			set
			{
				startPerc = value;
				calculate();
			}
		}

		public int EndPerc
		{
			get
			{
				return this.endPerc;
			}
			set
			{
				endPerc = value;
				calculate();
			}
		}

		public void AddStep(int state, double weight, string text)
		{
			steps.Add(new ProgressStep(state, weight, text));
			calculate();
		}

		public ProgressInfo GetProgressInfo(int state, double done, CommJob.JobTypes job)
		{
			ProgressInfo retVal = new ProgressInfo();
			int percent = 0;

			for (int i = 0; i < steps.Count; i++)
			{
				ProgressStep step = steps[i] as ProgressStep;
				if (step.state == state)
				{
					// done is a fraction of the step: with offset 20 and width 30, done 0.5 gives
					// 35. An unknown state leaves 0 percent and an empty message, and when states
					// repeat the last matching step wins.
					percent = ((int)(done * step.percent)) + step.offset;
					retVal.Percent = percent;
					retVal.Message = step.text;
				}
			}
			retVal.Show = true;
			retVal.JobType = job;

			return retVal;
		}

		public ProgressInfo GetProgressInfo(int state, double done, CommJob.JobTypes job, string additionalInformation)
		{
			ProgressInfo pi = GetProgressInfo(state, done, job);
			pi.AdditionalInformation = additionalInformation;
			return pi;
		}

		private void calculate()
		{
			double totWeight = 0.0;
			if (steps.Count > 0)
			{
				for (int i = 0; i < steps.Count; i++)
					totWeight += (steps[i] as ProgressStep).weight;
				// Example: range 0..100 with weights 1 and 3 gives 25 percent per unit of weight,
				// so step 1 starts at 0 with width 25 and step 2 starts at 25 with width 75.
				double ppu = ((double)endPerc - (double)startPerc) / totWeight;
				int offset = startPerc;
				for (int i = 0; i < steps.Count; i++)
				{
					ProgressStep step = steps[i] as ProgressStep;
					step.offset = offset;
					step.percent = (int)(step.weight * ppu);
					// Each step gets at least one percent, and offsets are capped at 99 so a late
					// step still starts inside the range.
					if (step.percent == 0.0)
						step.percent = 1.0;
					offset += (int)step.percent;
					if (offset > 99)
						offset = 99;
				}
			}
		}
	}

	/// <summary>
	/// Per-step data filled in by ProgressCounter: percent is the step's width in whole percents
	/// stored as a double, and offset is where the step starts.
	/// </summary>
	internal class ProgressStep
	{
		public ProgressStep(int state, double weight, string text)
		{
			this.weight = weight;
			this.state = state;
			this.text = text;
		}

		public double percent = 0.0;
		public double weight = 0.0;
		public int state = 0;	// MetScanPr: EnergieBlock Process steps
		public int offset = 0;
		public string text = "";
	}
}
