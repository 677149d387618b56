/*
 * Flat record of one message: addresses, subject, threading references, send and receive times,
 * flag and importance values, size, recipients, attachments and many state switches. Several enum
 * values come paired with a Has switch, and nothing in the class links the two, so each switch is
 * set separately from its value. Array fields start null rather than empty, DateTime fields start
 * at DateTime.MinValue and every bool starts false.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class MessageProperties
    {
        public EmailAddress                                                                  Sender;
		public string                                                    Subject;
		/// <summary>
		/// Null until assigned; code iterating it has to allow for null, since no empty default is
		/// set.
		/// </summary>
		public string[]                                                  To;
		public string[]                                                  Cc;
		public string[]                                                  Bcc;
		public string[]                                                  ReplyTo;
		/// <summary>
		/// InReplyTo and References are arrays, so several ids can be kept for each.
		/// </summary>
		public string[]                                                  InReplyTo;
		public string[]                                                  References;
		public DateTime                                   DateSent;
		public bool                                                  IsRead;
		/// <summary>
		/// DateSent and DateReceived are independent; nothing here orders them.
		/// </summary>
		public DateTime                                   DateReceived;
		public bool                                                  IsDraft;
		public string[]                                                  Categories;
		public string[]                                                  Keywords;
		/// <summary>
		/// FlagStatus and ReminderFlagStatus share FlagStatusType but are separate fields, and
		/// IsFlagged is not derived from either.
		/// </summary>
		public FlagStatusType FlagStatus;
		public bool                                                  IsFlagged;
		public FlagStatusType                              ReminderFlagStatus;
		public bool                                                  HasAttachments;
		public bool                                                 IsSigned;
		public bool                                                 IsEncrypted;
		public bool                                                 IsImportant;
		public bool                                                 IsSpam;
		public int                                                      Size;
		public bool                                                  IsForwarded;
		/// <summary>
		/// Priority, Sensitivity and Importance are plain ints, separate from the ImportanceChoice
		/// and SensitivityChoice enum fields further down.
		/// </summary>
		public int                                                      Priority;
		public bool                                                  IsMeeting;
		public int                                                      Sensitivity;
		public bool                                                 IsReply;
		public int                                                      Importance;
		public bool                                                 IsRecalled;
		public int                                                      Position;
		public bool                                                 IsSubmitted;
		public int                                                      Level;
		public bool                                                 IsReadReceiptRequested;
		public string[]                                                 InternetHeaders;
		public string[]                                                 ConversationTopics;
		/// <summary>
		/// SensitivityChoice reuses ImportanceChoicesType; each choice has its own Has switch that
		/// no code here sets.
		/// </summary>
		public ImportanceChoicesType ImportanceChoice;
		public bool                                                 HasImportance;
		public ImportanceChoicesType                        SensitivityChoice;
		public bool                                                 HasSensitivity;
		/// <summary>
		/// Recipients and CopyRecipients are ItemIdentity arrays kept apart from the To and Cc
		/// string arrays, with nothing syncing them.
		/// </summary>
		public ItemIdentity[]                                      Recipients;
		public ItemIdentity[]                                      CopyRecipients;
		/// <summary>
		/// IsExpired is stored beside Expiration and is not computed from it.
		/// </summary>
		public DateTime                                   Expiration;
		public bool                                                 IsExpired;
		public byte[]                                               Thumbnail;
		public string                                                   ExternalId;
		/// <summary>
		/// PredictedAction and SuggestedAction share one enum type; each has its own Has switch.
		/// </summary>
		public PredictedMessageActionType          PredictedAction;
		public bool                                                 HasPredictedAction;
		public PredictedMessageActionType                  SuggestedAction;
		public bool                                                 HasSuggestedAction;
		public MailboxSearchLocationType                SearchLocation;
		public bool                                                 HasSearchLocation;
		/// <summary>
		/// IconIndex and OverlayIcon also share a type, each with a separate Has switch.
		/// </summary>
		public IconIndexType                                       IconIndex;
		public bool                                                 HasIconIndex;
		public IconIndexType                                       OverlayIcon;
		public bool                                                 HasOverlayIcon;
		/// <summary>
		/// HasAttachments above is a separate bool and is not computed from this array.
		/// </summary>
		public ItemIdentity[]                                      Attachments;
		public bool                                                 IsLocked;
		public bool                                                 IsArchived;
		public bool                                                 IsPinned;
		public bool                                                 IsHiddenFromList;
    }
}
