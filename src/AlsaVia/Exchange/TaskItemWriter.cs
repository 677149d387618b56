/*
 * Serializes a TaskRecord as a task element: the base item fields go first through an ItemWriter
 * obtained with a null element name, then the task-specific children follow in a fixed order.
 * Value-type members are emitted only when a paired flag is true, string lists become wrapper
 * elements holding one String child per entry, and a non-null recurrence goes to
 * RecurrenceWriter2, which opens its own Recurrence element.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class TaskItemWriter : ElementWriter<TaskRecord>
	{
		/// <summary>
		/// Set once in the constructor and reused; the recurrence writer field below is reassigned
		/// before each use.
		/// </summary>
		private ItemWriter itemWriter;

		private RecurrenceWriter2 recurrenceWriter;

		public TaskItemWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.itemWriter = ItemWriter.Create(null, xmlNamespace);
		}

		public static TaskItemWriter Create(string elementName, string xmlNamespace)
		{
			TaskItemWriter instance = NamespacedObjectRegistry.FindObject<TaskItemWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new TaskItemWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		/// <summary>
		/// Assumes task is non-null. Output order follows the statements, so reordering blocks
		/// reorders the children.
		/// </summary>
		public override void WriteContent(XmlWriter writer, TaskRecord task)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			// The base item content comes before every task child.
			this.itemWriter.WriteXml(writer, task);
			if (task.IsSequenceSet)
			{
				ValueWriter.WriteInt32(writer, task.Sequence, "ActualWork", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (task.IsStartSet)
			{
				ValueWriter.WriteDateTime(writer, task.StartTime, "AssignedTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(writer, task.Subject6, "BillingInformation", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (task.IsImportanceSet)
			{
				ValueWriter.WriteInt32(writer, task.Importance3, "ChangeCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// A non-null list always yields the Companies wrapper, even when it is empty; each
			// entry, null or not, is passed to ValueWriter as a String child.
			if (task.Categories3 != null)
			{
				writer.WriteStartElement("t", "Companies", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string company in task.Categories3)
				{
					ValueWriter.WriteString(writer, company, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (task.IsDueSet)
			{
				ValueWriter.WriteDateTime(writer, task.DueTime, "CompleteDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// Same shape as Companies: one String child per entry inside a Contacts wrapper.
			if (task.Owners != null)
			{
				writer.WriteStartElement("t", "Contacts", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string contact in task.Owners)
				{
					ValueWriter.WriteString(writer, contact, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (task.IsDelegateStateSet)
			{
				ValueWriter.WriteEnum(writer, task.DelegateState, "DelegationState", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(writer, task.Owner, "Delegator", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (task.IsCompleteSet)
			{
				ValueWriter.WriteDateTime(writer, task.CompleteTime, "DueDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (task.IsPrioritySet)
			{
				ValueWriter.WriteInt32(writer, task.Priority, "IsAssignmentEditable", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (task.IsRecurring)
			{
				ValueWriter.WriteBoolean(writer, task.IsComplete, "IsComplete", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (task.IsBillingSet)
			{
				ValueWriter.WriteBoolean(writer, task.IsReminderSet, "IsRecurring", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (task.IsPercentSet)
			{
				ValueWriter.WriteBoolean(writer, task.IsMileageSet, "IsTeamTask", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(writer, task.Mileage, "Mileage", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, task.Billing, "Owner", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// PercentComplete is the only value here written as a double.
			if (task.IsPercentCompleteSet)
			{
				ValueWriter.WriteDouble(writer, task.PercentComplete, "PercentComplete", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// WriteContent is called directly; because RecurrenceWriter2 was created with the
			// non-null name Recurrence, it writes the Recurrence tags itself around the pattern
			// and range children.
			if (task.Recurrence4 != null)
			{
				this.recurrenceWriter = RecurrenceWriter2.Create("Recurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.recurrenceWriter.WriteContent(writer, task.Recurrence4);
			}
			if (task.IsReminderTimeSet)
			{
				ValueWriter.WriteDateTime(writer, task.ReminderTime, "StartDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (task.IsStatusSet)
			{
				ValueWriter.WriteEnum(writer, task.Status, "Status", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(writer, task.Body5, "StatusDescription", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (task.IsTotalWorkSet)
			{
				ValueWriter.WriteInt32(writer, task.TotalWork, "TotalWork", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// Closes the task element under the same null-name check used at the top.
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
