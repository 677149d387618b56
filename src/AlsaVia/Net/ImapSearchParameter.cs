/*
 * Builds a tree of IMAP SEARCH criteria and turns it into a flat token list for a command or for
 * display. Static factory methods check their arguments and create either leaves, which hold a
 * search keyword and its operands in values, or And, Or and Not nodes, which hold children. And
 * and Or drop null operands and return a lone operand as it is. AppendTo walks the tree
 * depth-first and emits strings, formatted dates and ImapToken parenthesis tokens, with AppendOr
 * folding each Or into nested two-operand ORs. IsEncodable walks the same tree to check the leaf
 * strings against an encoding, and ToString joins AppendTo's output with spaces.
 */
namespace AlsaVia.Net {

using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class ImapSearchParameter {

 private readonly ImapSearchParameterType type;
 /// <summary>
 /// Set only on And, Or and Not nodes and null on leaves, which is why ChildCount tests for null.
 /// </summary>
 private readonly ImapSearchParameter[] children;
 /// <summary>
 /// Set only on leaves. values[0] is the keyword string, or the ImapMessageSet itself for a non-UID
 /// set, and later entries are operands. For example, a HEADER leaf holds the keyword, the header
 /// name and the term, and a LARGER leaf holds the keyword and a long.
 /// </summary>
 private readonly object[] values;

 public ImapSearchParameterType Type {
  get {
   return type;
  }
 }

 public int ChildCount {
  get {
   if (children != null) {
    return children.Length;
   } else {
    return 0;
   }
  }
 }

 /// <summary>
 /// Meant for And, Or and Not nodes; on a leaf children is null.
 /// </summary>
 public ImapSearchParameter this[int index] {
  get {
   return children[index];
  }
 }

 /// <summary>
 /// Gives null for non-leaf nodes. "NUMBER" is returned only when values[0] is not a string, which
 /// happens only for the leaf MessageSet builds from a non-UID set.
 /// </summary>
 public string Name {
  get {
   if (type != ImapSearchParameterType.Leaf) {
    return null;
   }
   string name = values[0] as string;
   if (name == null) {
    return "NUMBER";
   }
   return name;
  }
 }

 /// <summary>
 /// For a bare message set the set itself is returned. Keyword-only leaves such as ALL give null,
 /// and HEADER gives its name and term as a two-string array. Any other leaf gives values[1], such
 /// as the DateTime of ON, the long of LARGER or the set of UID.
 /// </summary>
 public object Value {
  get {
   if (type != ImapSearchParameterType.Leaf) {
    return null;
   }
   if (values[0] is ImapMessageSet) {
    return values[0];
   }
   if (values.Length == 1) {
    return null;
   }
   if (this.Name == "HEADER") {
    return new string[2] {
     (string)values[1],
     (string)values[2]
    };
   } else {
    return values[1];
   }
  }
 }

 /// <summary>
 /// Both constructors store the passed array itself, so And and Or nodes keep the array that
 /// RemoveNulls returned.
 /// </summary>
 private ImapSearchParameter(ImapSearchParameterType type, params ImapSearchParameter[] array) {
  this.type = type;
  this.children = array;
 }
 private ImapSearchParameter(params object[] array) {
  this.type = ImapSearchParameterType.Leaf;
  this.values = array;
 }

 private static ImapSearchParameter CreateLeaf(params object[] array) {
  return new ImapSearchParameter(array);
 }

 /// <summary>
 /// Returns false as soon as any leaf string does not survive a round trip through encoding,
 /// meaning the encoding cannot represent it. isAscii is only ever cleared here, once any string holds
 /// a character above 0x7F. The caller must set it to true beforehand.
 /// </summary>
 internal bool IsEncodable(Encoding encoding, ref bool isAscii) {
  switch (type) {
  case ImapSearchParameterType.And:
  case ImapSearchParameterType.Or:
  case ImapSearchParameterType.Not:
   // The walk stops at the first child that fails, so isAscii may stay true even when a later leaf
   // holds non-ASCII text.
   for (int index = 0; index < children.Length; index++) {
    if (!children[index].IsEncodable(encoding, ref isAscii)) {
     return false;
    }
   }
   return true;
  case ImapSearchParameterType.Leaf:
   for (int valueIndex = 0; valueIndex < values.Length; valueIndex++) {
    string str = values[valueIndex] as string;
    if (str != null) {
     // The scan is skipped once isAscii is false, since nothing here sets it back to true.
     if (isAscii) {
      for (int charIndex = 0; charIndex < str.Length; charIndex++) {
       char ch = str[charIndex];
       if (ch > '\x007F') {
        isAscii = false;
        break;
       }
      }
     }
     // A character the encoding cannot map comes back as something else after the round trip, so
     // the comparison detects it.
     byte[] bytes = encoding.GetBytes(str);
     string roundTrip = encoding.GetString(bytes, 0, bytes.Length);
     if (str != roundTrip) {
      return false;
     }
    }
   }
   return true;
  default:
   throw new Exception("Invalid use of method.");
  }
 }

 internal void AppendTo(IList list, bool useHeaderSearch) {
  switch (type) {
  case ImapSearchParameterType.And:
   // Adjacent criteria are joined by plain juxtaposition, so And emits no keyword. The factories
   // never build an And or Or with fewer than two children, because RemoveNulls rejects an empty
   // list and a single operand is returned unwrapped.
   if (children.Length < 2) {
    throw new Exception("Invalid count of arguments.");
   }
   for (int index = 0; index < children.Length; index++) {
    children[index].AppendTo(list, useHeaderSearch);
   }
   break;
  case ImapSearchParameterType.Or:
   if (children.Length < 2) {
    throw new Exception("Invalid count of arguments.");
   }
   AppendOr(list, useHeaderSearch, 0, children.Length);
   break;
  case ImapSearchParameterType.Not:
   if (children.Length != 1) {
    throw new Exception("Invalid count of arguments.");
   }
   // A single-value leaf such as SEEN or ALL becomes NOT SEEN. A leaf with operands, or any
   // compound node, is wrapped, so NotFrom("a") prints as NOT (FROM a).
   if (children[0].Type == ImapSearchParameterType.Leaf && children[0].values.Length == 1) {
    list.Add("NOT");
    children[0].AppendTo(list, useHeaderSearch);
   } else {
    list.Add("NOT");
    list.Add(ImapToken.OpenParenthesis);
    children[0].AppendTo(list, useHeaderSearch);
    list.Add(ImapToken.CloseParenthesis);
   }
   break;
  case ImapSearchParameterType.Leaf:
   // When useHeaderSearch is set, address searches are sent as HEADER FROM value and similar forms. ToString
   // always passes false, so it shows the short form.
   if (useHeaderSearch) {
    string name = values[0] as string;
    switch (name) {
    case "FROM":
    case "TO":
    case "CC":
    case "BCC":
     list.Add("HEADER");
     list.Add(name);
     // The address is added as the string it already is, after the HEADER keyword and the field
     // name.
     list.Add(values[1]);
     return;
    }
   }
   // Dates go through FormatDate, ImapToken tokens are added unchanged, and anything else, such as
   // a size or a message set, is added by its ToString.
   for (int index = 0; index < values.Length; index++) {
    object obj = values[index];
    if (obj is DateTime) {
     list.Add(FormatDate((DateTime)obj));
    } else if (obj is ImapToken) {
     list.Add(obj);
    } else {
     list.Add(obj.ToString());
    }
   }
   break;
  default:
   throw new Exception("Invalid use of method.");
  }
 }

 /// <summary>
 /// The search syntax's OR takes exactly two operands, so children[start..end) are split in half
 /// recursively. With 5 children the split is at 2 and gives OR (OR (c0) (c1)) (OR (c2) (OR (c3)
 /// (c4))). Each operand sits between ImapToken.OpenParenthesis and ImapToken.CloseParenthesis.
 /// </summary>
 private void AppendOr(IList list, bool useHeaderSearch, int start, int end) {
  int count = end - start;
  if (count <= 0) {
   throw new Exception("Invalid use of method.");
  }
  // Reached only in recursion when a range splits unevenly. The single child is emitted without
  // its own OR.
  if (count == 1) {
   children[start].AppendTo(list, useHeaderSearch);
   return;
  }
  if (count == 2) {
   list.Add("OR");
   list.Add(ImapToken.OpenParenthesis);
   children[start].AppendTo(list, useHeaderSearch);
   list.Add(ImapToken.CloseParenthesis);
   list.Add(ImapToken.OpenParenthesis);
   children[start + 1].AppendTo(list, useHeaderSearch);
   list.Add(ImapToken.CloseParenthesis);
  } else {
   // The left half gets the smaller share. With start 2 and end 5, index is 3, giving the single
   // child c2 on the left and the pair c3, c4 on the right.
   int index = (start + end) / 2;
   list.Add("OR");
   list.Add(ImapToken.OpenParenthesis);
   this.AppendOr(list, useHeaderSearch, start, index);
   list.Add(ImapToken.CloseParenthesis);
   list.Add(ImapToken.OpenParenthesis);
   this.AppendOr(list, useHeaderSearch, index, end);
   list.Add(ImapToken.CloseParenthesis);
  }
 }

 /// <summary>
 /// Passes false for useHeaderSearch, so address criteria print in their short form.
 /// </summary>
 public override string ToString() {
  ArrayList arrayList = new ArrayList();
  AppendTo(arrayList, false);
  StringBuilder stringBuilder = new StringBuilder();
  for (int index = 0; index < arrayList.Count; index++) {
   // No space is added after a ImapToken.OpenParenthesis token or before a ImapToken.CloseParenthesis token.
   if (index > 0 && (object)(arrayList[index - 1]) != ImapToken.OpenParenthesis && (object)(arrayList[index]) != ImapToken.CloseParenthesis) {
    stringBuilder.Append(' ');
   }
   // AppendTo has already turned dates, sizes and message sets into strings, so these pass through
   // QuoteIfNeeded too. Entries that are not strings, such as the parenthesis tokens, are appended
   // by their own ToString.
   string str = arrayList[index] as string;
   if (str != null) {
    stringBuilder.Append(ImapHelpers.QuoteIfNeeded(str));
   } else {
    stringBuilder.Append(arrayList[index]);
   }
  }
  return stringBuilder.ToString();
 }

 /// <summary>
 /// Copies the array only when it holds a null; otherwise the same array is returned. An empty
 /// array, or one that is all nulls, throws, so And(x, null) reduces to {x}.
 /// </summary>
 private static ImapSearchParameter[] RemoveNulls(ImapSearchParameter[] parameters) {
  if (parameters == null) {
   throw new ArgumentNullException("parameters");
  }
  if (Array.IndexOf<ImapSearchParameter>(parameters, null, 0, parameters.Length) >= 0) {
   ArrayList arrayList = new ArrayList();
   for (int index = 0; index < parameters.Length; index++) {
    ImapSearchParameter item = parameters[index];
    if (item != null) {
     arrayList.Add(item);
    }
   }
   parameters = (ImapSearchParameter[])arrayList.ToArray(typeof(ImapSearchParameter));
  }
  if (parameters.Length == 0) {
   throw new ArgumentException("At least one search parameter must be specified.", "parameters");
  }
  return parameters;
 }

 /// <summary>
 /// Returning a single survivor unwrapped keeps every And and Or node at two or more children,
 /// which AppendTo requires.
 /// </summary>
 public static ImapSearchParameter And(params ImapSearchParameter[] parameters) {
  parameters = RemoveNulls(parameters);
  if (parameters.Length == 1) {
   return parameters[0];
  }
  return new ImapSearchParameter(ImapSearchParameterType.And, parameters);
 }
 public static ImapSearchParameter Or(params ImapSearchParameter[] parameters) {
  parameters = RemoveNulls(parameters);
  if (parameters.Length == 1) {
   return parameters[0];
  }
  return new ImapSearchParameter(ImapSearchParameterType.Or, parameters);
 }
 /// <summary>
 /// No simplification is done, so Not(Not(x)) keeps both levels.
 /// </summary>
 public static ImapSearchParameter Not(ImapSearchParameter parameter) {
  if (parameter == null) {
   throw new ArgumentNullException("parameter");
  }
  return new ImapSearchParameter(ImapSearchParameterType.Not, parameter);
 }

 /// <summary>
 /// Midnight of the first and last representable days. The range methods read these as "no lower
 /// bound" and "no upper bound".
 /// </summary>
 private static readonly DateTime MinDate = DateTime.MinValue.Date;
 private static readonly DateTime MaxDate = DateTime.MaxValue.Date;

 /// <summary>
 /// Only the year is checked. Any time of day stays in the stored value, but FormatDate prints just
 /// day, month and year.
 /// </summary>
 public static ImapSearchParameter Arrived(DateTime on) {
  if (on.Year < 1970) {
   throw new ArgumentOutOfRangeException("on", on, "Argument is out of range of valid values.");
  }
  return CreateLeaf("ON", on);
 }
 /// <summary>
 /// Both bounds are cut to their date first. A since of MinDate is allowed despite the 1970 rule
 /// and means unbounded, and equal dates become an ON query. For example, MinDate to 2020-05-01
 /// gives BEFORE 01-May-2020, 2020-01-01 to MaxDate gives only SINCE, and MinDate to MaxDate gives
 /// All.
 /// </summary>
 public static ImapSearchParameter Arrived(DateTime since, DateTime before) {
  since = since.Date;
  before = before.Date;
  if (since > before) {
   throw new ArgumentException("Lower bound is greater that upper bound.", "since");
  }
  if (since.Year < 1970 && since != MinDate) {
   throw new ArgumentOutOfRangeException("since", since, "Argument is out of range of valid values.");
  }
  if (before.Year < 1970) {
   throw new ArgumentOutOfRangeException("before", before, "Argument is out of range of valid values.");
  }
  if (since == before) {
   return Arrived(since);
  }
  if (since > MinDate) {
   if (before < MaxDate) {
    return ImapSearchParameter.And(
     CreateLeaf("SINCE", since),
     CreateLeaf("BEFORE", before)
    );
   } else {
    return CreateLeaf("SINCE", since);
   }
  } else if (before < MaxDate) {
   return CreateLeaf("BEFORE", before);
  }
  return ImapSearchParameter.All;
 }

 public static ImapSearchParameter Sent(DateTime on) {
  if (on.Year < 1970) {
   throw new ArgumentOutOfRangeException("on", on, "Argument is out of range of valid values.");
  }
  return CreateLeaf("SENTON", on);
 }
 /// <summary>
 /// Uses the same bound handling as the Arrived range, with the SENTON, SENTSINCE and SENTBEFORE
 /// keywords.
 /// </summary>
 public static ImapSearchParameter Sent(DateTime since, DateTime before) {
  since = since.Date;
  before = before.Date;
  if (since > before) {
   throw new ArgumentException("Lower bound is greater that upper bound.", "since");
  }
  if (since.Year < 1970 && since != MinDate) {
   throw new ArgumentOutOfRangeException("since", since, "Argument is out of range of valid values.");
  }
  if (before.Year < 1970) {
   throw new ArgumentOutOfRangeException("before", before, "Argument is out of range of valid values.");
  }
  if (since == before) {
   return Sent(since);
  }
  if (since > MinDate) {
   if (before < MaxDate) {
    return ImapSearchParameter.And(
     CreateLeaf("SENTSINCE", since),
     CreateLeaf("SENTBEFORE", before)
    );
   } else {
    return CreateLeaf("SENTSINCE", since);
   }
  } else if (before < MaxDate) {
   return CreateLeaf("SENTBEFORE", before);
  }
  return ImapSearchParameter.All;
 }

 /// <summary>
 /// Turns an inclusive byte range into strict LARGER and SMALLER bounds. For example, Size(100,
 /// 200) becomes LARGER 99 SMALLER 201. A min of 0 or 1 drops LARGER, and Size(0, long.MaxValue)
 /// gives All.
 /// </summary>
 public static ImapSearchParameter Size(long min, long max) {
  if (min < 0) {
   throw new ArgumentOutOfRangeException("min", min, "Argument is out of range of valid values.");
  }
  if (max < 0) {
   throw new ArgumentOutOfRangeException("max", max, "Argument is out of range of valid values.");
  }
  if (min > max) {
   throw new ArgumentException("Lower bound is greater that upper bound.", "min");
  }
  --min;
  // long.MaxValue is not incremented, which avoids overflow and stands for no upper bound. A max
  // of long.MaxValue - 1 also reaches long.MaxValue here and so drops SMALLER.
  if (max < long.MaxValue) {
   ++max;
  }
  if (min > 0) {
   if (max < long.MaxValue) {
    return ImapSearchParameter.And(
     CreateLeaf("LARGER", min),
     CreateLeaf("SMALLER", max)
    );
   } else {
    return CreateLeaf("LARGER", min);
   }
  } else if (max < long.MaxValue) {
   return CreateLeaf("SMALLER", max);
  } else {
   return ImapSearchParameter.All;
  }
 }

 public static ImapSearchParameter Subject(string queryTerm) {
  if (queryTerm == null) {
   throw new ArgumentNullException("queryTerm");
  }
  if (queryTerm.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "queryTerm");
  }
  return CreateLeaf("SUBJECT", queryTerm);
 }

 public static ImapSearchParameter FullText(string queryTerm) {
  if (queryTerm == null) {
   throw new ArgumentNullException("queryTerm");
  }
  if (queryTerm.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "queryTerm");
  }
  return CreateLeaf("TEXT", queryTerm);
 }

 public static ImapSearchParameter Body(string queryTerm) {
  if (queryTerm == null) {
   throw new ArgumentNullException("queryTerm");
  }
  if (queryTerm.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "queryTerm");
  }
  return CreateLeaf("BODY", queryTerm);
 }

 /// <summary>
 /// A null header name becomes the empty string, which passes the character check.
 /// </summary>
 public static ImapSearchParameter Header(string headerName, string queryTerm) {
  if (headerName == null) {
   headerName = "";
  }
  if (queryTerm == null) {
   throw new ArgumentNullException("queryTerm");
  }
  if (queryTerm.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "queryTerm");
  }
  // Only ASCII letters, digits and '-' are accepted in the header name.
  for (int index = 0; index < headerName.Length; index++) {
   char ch = headerName[index];
   if (ch < 'a' || ch > 'z') {
    if (ch < 'A' || ch > 'Z') {
     if (ch < '0' || ch > '9') {
      if (ch != '-') {
       throw new ArgumentException("Header name is invalid.", "headerName");
      }
     }
    }
   }
  }
  return CreateLeaf("HEADER", headerName, queryTerm);
 }

 public static ImapSearchParameter From(string address) {
  if (address == null) {
   throw new ArgumentNullException("address");
  }
  if (address.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "address");
  }
  return CreateLeaf("FROM", address);
 }
 public static ImapSearchParameter To(string address) {
  if (address == null) {
   throw new ArgumentNullException("address");
  }
  if (address.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "address");
  }
  return CreateLeaf("TO", address);
 }
 public static ImapSearchParameter CC(string address) {
  if (address == null) {
   throw new ArgumentNullException("address");
  }
  if (address.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "address");
  }
  return CreateLeaf("CC", address);
 }
 public static ImapSearchParameter Bcc(string address) {
  if (address == null) {
   throw new ArgumentNullException("address");
  }
  if (address.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "address");
  }
  return CreateLeaf("BCC", address);
 }

 public static ImapSearchParameter Keyword(string keyword) {
  if (keyword == null) {
   throw new ArgumentNullException("keyword");
  }
  if (keyword.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "keyword");
  }
  // Checks beyond null and empty are left to ImapHelpers.ValidateKeywords, which receives the
  // keyword as a one-element array.
  ImapHelpers.ValidateKeywords(new string[] { keyword });
  return CreateLeaf("KEYWORD", keyword);
 }
 public static ImapSearchParameter NotKeyword(string keyword) {
  if (keyword == null) {
   throw new ArgumentNullException("keyword");
  }
  if (keyword.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "keyword");
  }
  ImapHelpers.ValidateKeywords(new string[] { keyword });
  return CreateLeaf("UNKEYWORD", keyword);
 }

 public static ImapSearchParameter MessageSet(ImapMessageSet messageSet) {
  if (messageSet == null) {
   throw new ArgumentNullException("messageSet");
  }
  // A set whose RangeCount is 0 is rejected. A UID set is prefixed with UID. Any other set becomes a
  // leaf holding only the set.
  if (messageSet.RangeCount == 0) {
   throw new ArgumentException("Message set cannot be empty.", "messageSet");
  }
  // A UID set is emitted after the UID keyword. A plain set forms the whole criterion, and
  // AppendTo prints it by its ToString.
  if (messageSet.IsUniqueIdSet) {
   return CreateLeaf("UID", messageSet);
  } else {
   return CreateLeaf(messageSet);
  }
 }

 public static ImapSearchParameter NotFrom(string address) {
  if (address == null) {
   throw new ArgumentNullException("address");
  }
  if (address.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "address");
  }
  // The negated leaf has an operand, so AppendTo wraps it in parentheses. With header search on,
  // this gives NOT (HEADER FROM address).
  return Not(
   CreateLeaf("FROM", address)
  );
 }
 public static ImapSearchParameter NotTo(string address) {
  if (address == null) {
   throw new ArgumentNullException("address");
  }
  if (address.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "address");
  }
  return Not(
   CreateLeaf("TO", address)
  );
 }
 public static ImapSearchParameter NotCC(string address) {
  if (address == null) {
   throw new ArgumentNullException("address");
  }
  if (address.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "address");
  }
  return Not(
   CreateLeaf("CC", address)
  );
 }
 public static ImapSearchParameter NotBcc(string address) {
  if (address == null) {
   throw new ArgumentNullException("address");
  }
  if (address.Length == 0) {
   throw new ArgumentException("String cannot have zero length.", "address");
  }
  return Not(
   CreateLeaf("BCC", address)
  );
 }

 /// <summary>
 /// Each set flag adds one keyword leaf, and flags outside these six are ignored. One flag comes
 /// back as a bare leaf through And, and no flags gives All.
 /// </summary>
 public static ImapSearchParameter HasFlagsAllOf(ImapMessageFlags flags) {
  ArrayList arrayList = new ArrayList();
  if ((flags & ImapMessageFlags.Answered) != 0) {
   arrayList.Add(CreateLeaf("ANSWERED"));
  }
  if ((flags & ImapMessageFlags.Deleted) != 0) {
   arrayList.Add(CreateLeaf("DELETED"));
  }
  if ((flags & ImapMessageFlags.Draft) != 0) {
   arrayList.Add(CreateLeaf("DRAFT"));
  }
  if ((flags & ImapMessageFlags.Flagged) != 0) {
   arrayList.Add(CreateLeaf("FLAGGED"));
  }
  if ((flags & ImapMessageFlags.Seen) != 0) {
   arrayList.Add(CreateLeaf("SEEN"));
  }
  if ((flags & ImapMessageFlags.Recent) != 0) {
   arrayList.Add(CreateLeaf("RECENT"));
  }
  if (arrayList.Count == 0) {
   return ImapSearchParameter.All;
  }
  return ImapSearchParameter.And(
   (ImapSearchParameter[])arrayList.ToArray(typeof(ImapSearchParameter))
  );
 }
 /// <summary>
 /// Like HasFlagsAllOf, but with the negated keywords. Recent maps to OLD, since there is no
 /// UNRECENT.
 /// </summary>
 public static ImapSearchParameter HasFlagsNoneOf(ImapMessageFlags flags) {
  ArrayList arrayList = new ArrayList();
  if ((flags & ImapMessageFlags.Answered) != 0) {
   arrayList.Add(CreateLeaf("UNANSWERED"));
  }
  if ((flags & ImapMessageFlags.Deleted) != 0) {
   arrayList.Add(CreateLeaf("UNDELETED"));
  }
  if ((flags & ImapMessageFlags.Draft) != 0) {
   arrayList.Add(CreateLeaf("UNDRAFT"));
  }
  if ((flags & ImapMessageFlags.Flagged) != 0) {
   arrayList.Add(CreateLeaf("UNFLAGGED"));
  }
  if ((flags & ImapMessageFlags.Seen) != 0) {
   arrayList.Add(CreateLeaf("UNSEEN"));
  }
  if ((flags & ImapMessageFlags.Recent) != 0) {
   arrayList.Add(CreateLeaf("OLD"));
  }
  if (arrayList.Count == 0) {
   return ImapSearchParameter.All;
  }
  return ImapSearchParameter.And(
   (ImapSearchParameter[])arrayList.ToArray(typeof(ImapSearchParameter))
  );
 }

 /// <summary>
 /// Each of these getters builds a new leaf on every call.
 /// </summary>
 public static ImapSearchParameter Recent {
  get {
   return CreateLeaf("RECENT");
  }
 }
 public static ImapSearchParameter Deleted {
  get {
   return CreateLeaf("DELETED");
  }
 }
 public static ImapSearchParameter New {
  get {
   return CreateLeaf("NEW");
  }
 }
 public static ImapSearchParameter NotRecent {
  get {
   return CreateLeaf("OLD");
  }
 }
 public static ImapSearchParameter NotSeen {
  get {
   return CreateLeaf("UNSEEN");
  }
 }
 public static ImapSearchParameter Unread {
  get {
   return NotSeen;
  }
 }
 public static ImapSearchParameter All {
  get {
   return CreateLeaf("ALL");
  }
 }

 /// <summary>
 /// Fixed English abbreviations keep the date text independent of the current culture.
 /// </summary>
 private static readonly string[] MonthNames = new string[12] {
  "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"
 };

 /// <summary>
 /// Day is padded to two digits and year to four, so 5 March 2021 becomes "05-Mar-2021".
 /// </summary>
 private static string FormatDate(DateTime date) {
  string month = MonthNames[date.Month - 1];
  return string.Format(
   CultureInfo.InvariantCulture,
   "{0:00}-{1}-{2:0000}",
   date.Day,
   month,
   date.Year
  );
 }

}

}
