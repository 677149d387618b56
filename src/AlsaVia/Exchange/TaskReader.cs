/*
 * Fills a TaskRecord from a task element by switching on each child's local name. Scalar children
 * are read from their text node and converted, list children are collected into string arrays,
 * Recurrence is handed to RecurrenceReader2, and any other name goes to the shared
 * ItemInfoDeserializer, which writes into the same record. Most scalar cases also set a boolean
 * flag on the record after storing the value. The case body, not the element name, decides which
 * property receives each value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlsaVia.Exchange
{
	internal class TaskReader:ElementReader<TaskRecord>
	{
		/// <summary>
		/// Resolved once in the constructor and used for every child the switch does not name.
		/// </summary>
		private ItemInfoDeserializer _iid_ItemInfoDeserializer;
		/// <summary>
		/// Fetched by GetInstance("Recurrence") only when a Recurrence child appears, so it is null
		/// until then.
		/// </summary>
		private RecurrenceReader2 _rr_RecurrenceReader;
		
		public TaskReader(string xmlName):base(xmlName)
		{
			_iid_ItemInfoDeserializer = ItemInfoDeserializer.GetInstance(null); 
		}
		
		public static TaskReader GetInstance(string xmlName)
		{
			TaskReader _ret = ElementObjectRegistry.FindElement<TaskReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new TaskReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, TaskRecord _TaskRecordData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				// Attribute nodes also enter the switch, so an attribute whose name matches a case
				// takes that case.
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					switch (XmlReaderData.LocalName)
					{
						case "ActualWork":
							{
								// Scalar parse step: IsEmptyElement skips a self-closing element,
								// because it has no text child and the following Read() would step
								// past it. Otherwise Read() moves onto the text node, whose Value
								// is the raw string.
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								// Example: ActualWork holding 90 gives Sequence = 90 and
								// IsSequenceSet = true. Convert.ToInt32 throws FormatException on
								// text such as 9.5.
								_TaskRecordData.Sequence = System.Convert.ToInt32( _cval_0 ); 
								_TaskRecordData.IsSequenceSet =  true; 
								break;
							}
						case "AssignedTime":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								// Convert.ToDateTime parses with the current culture, so the same
								// text can give different times on differently configured
								// machines.
								_TaskRecordData.StartTime = System.Convert.ToDateTime( _cval_0 ); 
								_TaskRecordData.IsStartSet =  true; 
								break;
							}
						case "BillingInformation":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								// String-valued cases store the raw text and set no flag.
								_TaskRecordData.Subject6 = _cval_0; 
								break;
							}
						case "ChangeCount":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.Importance3 = System.Convert.ToInt32( _cval_0 ); 
								_TaskRecordData.IsImportanceSet =  true; 
								break;
							}
						case "Companies":
							{
								// A fresh list is built and then stored as an array, so
								// Categories3 is replaced rather than appended to, even when
								// nothing is collected.
								System.Xml.XmlReader _subTree_0 = XmlReaderData.ReadSubtree();
								List<string>  CompaniesData_Array = new List<string>(); 
								while(HasMoreContent(_subTree_0))
								{
									if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element && _subTree_0.LocalName == "String")
									{
										_subTree_0.Read();
										string _cval_0 = _subTree_0.Value; 
										CompaniesData_Array.Add( _cval_0 ); 
									}
									AdvanceReader(_subTree_0);
								}
								_TaskRecordData.Categories3 = CompaniesData_Array.ToArray(); 
								break;
							}
						case "CompleteDate":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.DueTime = System.Convert.ToDateTime( _cval_0 ); 
								_TaskRecordData.IsDueSet =  true; 
								break;
							}
						case "Contacts":
							{
								// Same list pattern as Companies; the result replaces Owners as an
								// array.
								System.Xml.XmlReader _subTree_0 = XmlReaderData.ReadSubtree();
								List<string>  ContactsData_Array = new List<string>(); 
								while(HasMoreContent(_subTree_0))
								{
									if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element && _subTree_0.LocalName == "String")
									{
										_subTree_0.Read();
										string _cval_0 = _subTree_0.Value; 
										ContactsData_Array.Add( _cval_0 ); 
									}
									AdvanceReader(_subTree_0);
								}
								_TaskRecordData.Owners = ContactsData_Array.ToArray(); 
								break;
							}
						case "DelegationState":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _enumData = XmlReaderData.Value; 
								// TaskDelegateStateParser maps the text to the enum, and what it
								// does with unknown text is decided there.
								_TaskRecordData.DelegateState = TaskDelegateStateParser.ParseTaskDelegateState( _enumData ); 
								_TaskRecordData.IsDelegateStateSet =  true; 
								break;
							}
						case "Delegator":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.Owner = _cval_0; 
								break;
							}
						case "DueDate":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.CompleteTime = System.Convert.ToDateTime( _cval_0 ); 
								_TaskRecordData.IsCompleteSet =  true; 
								break;
							}
						case "IsAssignmentEditable":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.Priority = System.Convert.ToInt32( _cval_0 ); 
								_TaskRecordData.IsPrioritySet =  true; 
								break;
							}
						case "IsComplete":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								// Convert.ToBoolean accepts True or False in any letter case and
								// throws FormatException for other text, such as 1.
								_TaskRecordData.IsComplete = System.Convert.ToBoolean( _cval_0 ); 
								_TaskRecordData.IsRecurring =  true; 
								break;
							}
						case "IsRecurring":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.IsReminderSet = System.Convert.ToBoolean( _cval_0 ); 
								_TaskRecordData.IsBillingSet =  true; 
								break;
							}
						case "IsTeamTask":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.IsMileageSet = System.Convert.ToBoolean( _cval_0 ); 
								_TaskRecordData.IsPercentSet =  true; 
								break;
							}
						case "Mileage":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.Mileage = _cval_0; 
								break;
							}
						case "Owner":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.Billing = _cval_0; 
								break;
							}
						case "PercentComplete":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.PercentComplete = System.Convert.ToDouble( _cval_0); 
								_TaskRecordData.IsPercentCompleteSet =  true; 
								break;
							}
						case "Recurrence":
							{
								_rr_RecurrenceReader = RecurrenceReader2.GetInstance("Recurrence");
								// The whole Recurrence element goes to RecurrenceReader2 as a
								// subtree reader. Its result is stored in Recurrence4, and no flag
								// is set.
								_TaskRecordData.Recurrence4 = _rr_RecurrenceReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"Recurrence");
								break;
							}
						case "StartDate":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.ReminderTime = System.Convert.ToDateTime( _cval_0 ); 
								_TaskRecordData.IsReminderTimeSet =  true; 
								break;
							}
						case "Status":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _enumData = XmlReaderData.Value; 
								// TaskStatusParser maps the text to the status value before
								// IsStatusSet is raised.
								_TaskRecordData.Status = TaskStatusParser.ParseTaskStatus( _enumData ); 
								_TaskRecordData.IsStatusSet =  true; 
								break;
							}
						case "StatusDescription":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								_TaskRecordData.Body5 = _cval_0; 
								break;
							}
						case "TotalWork":
							{
								if (XmlReaderData.IsEmptyElement) 
								{ 
									break; 
								};
								XmlReaderData.Read();
								string _cval_0 = XmlReaderData.Value; 
								// TotalWork is converted with Convert.ToInt32, so values beyond
								// the Int32 range throw OverflowException.
								_TaskRecordData.TotalWork = System.Convert.ToInt32( _cval_0 ); 
								_TaskRecordData.IsTotalWorkSet =  true; 
								break;
							}
						default:
						{
							// Any name not listed above lands here with the same record, which
							// must be assignable to the type that ItemInfoDeserializer reads into.
							_iid_ItemInfoDeserializer.ReadContent(XmlReaderData,_TaskRecordData);
							break;
						}
					}
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
