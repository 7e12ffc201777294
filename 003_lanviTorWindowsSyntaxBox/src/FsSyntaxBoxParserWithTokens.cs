// ReSharper disable once CheckNamespace
namespace lanviTor.Windows.SyntaxBox
{
	using lanviTor.Infrastructure;
	using lanviTor.Infrastructure.Annotations;
	
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Reflection;
	
	using Alsing.Windows.Forms.SyntaxBox;
	using Alsing.SourceCode;
	using Alsing.SourceCode.SyntaxDocumentParsers;
	
	/// <summary>
	/// Parser that layers a tree of tokens over the default syntax parsing. Rows are scanned for
	/// chains of token parts joined by MemberAccessCharacter, and matched words get the token's
	/// style, tooltip and error state. The same tree feeds the auto-list suggestions. Tokens come
	/// in through UpdateTokens and error locations through UpdateErrorInfo.
	/// </summary>
	public class FsSyntaxBoxParserWithTokens : DefaultParser, IFSSyntaxBoxParser
	{
		/// <summary>
		/// Copied into Separators before every line parse. GetNextWords also uses Separators to
		/// skip the rest of a member name that follows MemberAccessCharacter.
		/// </summary>
		const string SEPARATORS = ".,:;{}()[]+-*/\\ \t=&%$#@!|&^'";
		
		/// <summary>
		/// Rebuilt by UpdateTokens as the distinct images of all tokens in the tree, and
		/// IconsUpdated is raised right after. Null until the first UpdateTokens call.
		/// </summary>
		public List<Image> AutoListIcons { get; private set; } 
		
		public event EventHandler SyntaxBoxControlRefreshNeeded;
		
		public event EventHandler IconsUpdated;
		
		/// <summary>
		/// Passed with each raised event; set at construction and not changed afterwards.
		/// </summary>
		public ISynchronizeInvoke EventInvoker { get; private set; }
		
		public Assembly ResourceAssembly { get; set;  }
		
		public FsSyntaxBoxParserWithTokens(ISynchronizeInvoke eventInvoker)
		{
			EventInvoker = eventInvoker;
			// Entry assembly by default; SetSyntaxFromEmbeddedResource skips loading while it is
			// null.
			ResourceAssembly = Assembly.GetEntryAssembly();
			
			SyntaxDefinition = null;
			// The backing field already starts true, so this setter returns early and loads
			// nothing. The syntax is loaded later by Load or by setting SyntaxResourceName.
			EnableSyntaxHighlighting = true;
			EnableTokens = true;
		}
		
		bool enableSyntaxHighlighting = true;
		public bool EnableSyntaxHighlighting
		{
			get { return enableSyntaxHighlighting; }
			set 
			{
				// Setting the current value does nothing. A change reloads the syntax, and turning
				// it off clears SyntaxDefinition, after which InternalParseLine leaves lines
				// unparsed.
				if (enableSyntaxHighlighting == value)
					return;
				enableSyntaxHighlighting = value;
				SetSyntaxFromEmbeddedResource();
			}
		}
		
		/// <summary>
		/// Changing it does not reparse by itself. UpdateTokens reads it to decide whether the tree
		/// is kept, and parsing and auto-list read it on each call.
		/// </summary>
		public bool EnableTokens { get; set; }
		
		string syntaxResourceName;
		public string SyntaxResourceName
		{
			get { return syntaxResourceName; }
			set
			{
				// Same guard as EnableSyntaxHighlighting: only a new name reloads the embedded
				// syntax.
				if (syntaxResourceName == value)
					return;
				syntaxResourceName = value;
				SetSyntaxFromEmbeddedResource();
			}
		}
		
		protected override bool InternalParseLine(int index, bool parseKeywords)
		{
			// Without a syntax definition the line is reported as handled and nothing is parsed.
			if (SyntaxDefinition == null)
				return true;
			bool cancelAndParseAll;	
			// Hook for subclasses. When it asks to cancel, every line is reparsed and the control
			// is told to refresh, instead of parsing this single line.
			BeforeParse(out cancelAndParseAll);
			if (cancelAndParseAll)
			{
				Document.ForceParseAll();
				OnSyntaxBoxControlRefreshNeeded();
				return true;
			}
			
			Separators = SEPARATORS;
			return base.InternalParseLine(index, parseKeywords);
		}
		
		protected void OnSyntaxBoxControlRefreshNeeded()
		{
			SyntaxBoxControlRefreshNeeded.Raise(EventInvoker, this, EventArgs.Empty);
		}
		
		protected void OnIconsUpdated()
		{
			IconsUpdated.Raise(EventInvoker, this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Decides which characters belong to a token; while it is null, token matching and
		/// auto-list do nothing.
		/// </summary>
		public Func<char, bool> IsValidTokenChar { get; set; }
		
		/// <summary>
		/// Joins the parts of a token chain, as in Foo.Bar when it is '.'.
		/// </summary>
		public char MemberAccessCharacter { get; set; }
		
		/// <summary>
		/// Names of span definitions inside which any token may be highlighted.
		/// ShouldParseTokenInSpan also accepts names listed on the token itself.
		/// </summary>
		public string[] EnabledBlockNames { get; set; }
		
		Tuple<TokenLocation, Func<string>>[] errorInfo;
		/// <summary>
		/// Replaces the whole error list. Words pick it up only when their row is parsed again,
		/// since nothing here forces a reparse.
		/// </summary>
		protected internal virtual void UpdateErrorInfo(Tuple<TokenLocation, Func<string>>[] err)
		{
			errorInfo = err;
		}
		
		/// <summary>
		/// Fills the row from text. At each position it finds both the syntax definition's next
		/// word and the next token chain. The text before whichever comes first is added plain,
		/// followed by that word or by each token of the chain. Finally, every word's error state
		/// is set from errorInfo.
		/// </summary>
		protected override void ParseText(Row row, Span currentSpan, string text, int textPositionInRow)
		{
			try
			{
				int position = 0;
				var lastPosition = -1;
				var firstLoop = true;
				while (position < text.Length)
				{
					// Guards against a step that does not advance. The exception is caught below
					// and logged, leaving the row filled only up to this point.
					if (position == lastPosition)
						throw new InvalidOperationException(string.Format("text: {0}, lastPosition:{1}", text, lastPosition));
					lastPosition = position;
					
					var foundWord = GetNextWord(text, currentSpan, position, ref firstLoop);
					
					// Null or empty means no token chain starts before foundWord, so the syntax
					// word wins.
					var foundWords = GetNextWords(text, position, textPositionInRow, row, currentSpan, foundWord);
					if (foundWords == null || foundWords.Length == 0) 
					{   
						if (!foundWord.HasContent)
						{
							// With no syntax word and no token, the rest of the text takes the
							// span's style.
							ParseTools.AddString(text.Substring(position), row, currentSpan.spanDefinition.Style, currentSpan);
							break;
						}
						ParseTools.AddString(text.Substring(position, foundWord.Position - position), row, currentSpan.spanDefinition.Style, currentSpan);
						row.Add(new Word { Style = foundWord.ParentList.Style, Pattern = foundWord.Pattern, Span = currentSpan, Text = foundWord.Token, InfoTip = foundWord.InfoTip });
						position = foundWord.Position + foundWord.Token.Length;
					}
					else
					{
						// Adds the text up to the first token, then the tokens.
						// GetNextWordForParsing spaces tokens after the first one character apart,
						// and that gap is filled with the member access character below.
						ParseTools.AddString(text.Substring(position, foundWords[0].Position - position), row, currentSpan.spanDefinition.Style, currentSpan);
						for (var i = 0; i < foundWords.Length; i++)
						{
							var x = foundWords[i];
							if (i > 0)
							{
								ParseTools.AddString(MemberAccessCharacter.ToString(), row, currentSpan.spanDefinition.Style, currentSpan);
							}
							// Tokens without a pattern list fall back to the span's style.
							row.Add(new Word { Style = x.ParentList == null ? currentSpan.spanDefinition.Style : x.ParentList.Style, Pattern = x.Pattern, Span = currentSpan, Text = x.Token, InfoTip = x.InfoTip });
							// Advances past the last token so the next loop starts after the whole
							// chain.
							position = x.Position + x.Token.Length;
						}
					}
				}   
		
			}
			catch (Exception e)
			{
				Logger.Error("FsSyntaxBoxParserWithTokens.ParseText error", e);
			}
			finally
			{	
				// Runs even when parsing failed, so the words already added still get their error
				// state. Skipped while highlighting or tokens are off.
				if (EnableSyntaxHighlighting && EnableTokens)
				{
					try
					{
						foreach (Word word in row)
						{
							if (word != null)
							{
								var error = GetError(word);
								if (error != null)
								{
									word.HasError = true;
									// The message is built lazily, only for words that lie inside
									// an error location.
									word.ErrorInfoTip = error.Item2();
								}
								else
								{
									word.HasError = false;
									word.ErrorInfoTip = null;
								}	
							}
						}
					}
					catch (Exception e)
					{
						Logger.Error("FsSyntaxBoxParserWithTokens.ParseText, cannot set errors", e);
					}
				}
			}
		}
		
		/// <summary>
		/// Must run before text is highlighted. It attaches this parser to the document and loads
		/// the syntax, which the constructor leaves empty.
		/// </summary>
		public virtual void Load()
		{
			Document.Parser = this;
			SetSyntaxFromEmbeddedResource();
		}
		
		public virtual void Clear()
		{
		}
		
		/// <summary>
		/// Null until UpdateTokens is called; afterwards it is never null, and an empty array when
		/// tokens are off.
		/// </summary>
		TreeNode<SyntaxBoxToken>[] tokenNodeRoots;
		
		[NotNull]
		public TreeNode<SyntaxBoxToken>[] FindTokens(string text)
		{
			if (tokenNodeRoots == null)
				return new TreeNode<SyntaxBoxToken>[0];
			
			try
			{
				return tokenNodeRoots.Where(node => node.Item.TextEqualsTo(text)).ToArray();
			}
			catch
			{	
				return new TreeNode<SyntaxBoxToken>[0];
			}
		}
		
		/// <summary>
		/// Replaces the token tree, rebuilds icons and pattern lists from the flattened tree, and
		/// by default reparses the whole document. With refreshDocument false, rows already parsed
		/// keep their old words until they are reparsed.
		/// </summary>
		public void UpdateTokens(TreeNode<SyntaxBoxToken>[] tokenNodeRoots, bool refreshDocument = true)
		{
			// Disabled tokens or a null tree store an empty array, so later lookups find nothing
			// instead of failing on null.
			if (EnableTokens && tokenNodeRoots != null)
				this.tokenNodeRoots = tokenNodeRoots;
			else
				this.tokenNodeRoots = new TreeNode<SyntaxBoxToken>[0];
			
			var flatTokenList = this.tokenNodeRoots.Where(root => root != null).SelectMany(root => root.ToFlatList()).Where(t => t != null).Select(t => t.Item).ToArray();
			
			UpdateAutoListIcons(flatTokenList);
			UpdateSyntaxPatterns(flatTokenList);
			
			if (refreshDocument)
			{
				Document.ForceParseAll();
				OnSyntaxBoxControlRefreshNeeded();		
			}
		}
		
		void UpdateAutoListIcons([NotNull] IEnumerable<SyntaxBoxToken> flatTokenList)
		{
			// Distinct uses the images' default equality, so each image object appears once.
			AutoListIcons = flatTokenList.Select(t => t.AutoListImage).Distinct().ToList();
			OnIconsUpdated();
		}
		
		void UpdateSyntaxPatterns([NotNull] IEnumerable<SyntaxBoxToken> flatTokenList)
		{
			// Tokens sharing a style and case sensitivity go into one new PatternList; the
			// anonymous-type key is compared by value.
			foreach (var styleGroup in flatTokenList.GroupBy(t => new { t.Style, t.CaseSensitive }))
			{
				var style = new PatternList { Name = "tokenStyle", Style = styleGroup.Key.Style, CaseSensitive = styleGroup.Key.CaseSensitive };
				foreach (var token in styleGroup)
				{
					// Parent is cleared so the pattern can be added to this group's list. Later
					// code reaches the list and its Style through Pattern.Parent.
					token.Pattern.Parent = null;
					style.Add(token.Pattern);
				}
			}
		}
		
		/// <summary>
		/// Walks the whole tree recursively. It yields tokens whose text contains the last typed
		/// part and whose nearest ancestors equal the earlier parts. Example: parts Foo and Ba
		/// yield a token Bar whose parent is Foo.
		/// </summary>
		IEnumerable<SyntaxBoxToken> GetMatchingTokensForAutoList(List<string> parts, IEnumerable<TreeNode<SyntaxBoxToken>> nodeList, TextPoint currentPosition, Span currentSpan)
		{
			if (nodeList == null)
				yield break;
			
			var tokenText = parts.Last();
			foreach (var node in nodeList)
			{
				// A node needs at least parts.Count - 1 ancestors for the typed prefix to fit.
				if (node.Parents.Count >= parts.Count - 1 && node.Item.UseInAutoList && node.Item.TextContains(tokenText) && ShouldParseTokenInSpan(currentSpan, node.Item) && node.Item.IsValidInPosition(this, currentPosition))
				{
					var currentNode = node;
					// A token that cannot be a first part is left out when only one part is typed;
					// its children and the nodes after it are still looked at.
					var shouldYield = parts.Count > 1 || node.Item.CanExistAsFirstPart;
					for (var i = 0; i < parts.Count - 1; i++)
					{
						// With Parents read from root to immediate parent, i = 0 picks the
						// ancestor parts.Count - 1 levels up, and the last i picks the immediate
						// parent. Example: Parents A, Foo and two parts give index 1, so Foo is
						// compared with parts[0].
						var parent = currentNode.Parents[currentNode.Parents.Count - parts.Count + 1 + i];
						if (parent.Item.TextEqualsTo(parts[i]))
						{
							// The ancestor matched to the first typed part must itself be allowed
							// to start a chain.
							if (i == 0 && !parent.Item.CanExistAsFirstPart)
							{
								shouldYield = false;
								break;
							}
						}
						else
						{
							shouldYield = false;
							break;
						}
					}
					
					if (shouldYield)
						yield return node.Item;
				}
				// Children are searched whether or not this node matched.
				if (node.Children.Count <= 0)
					continue;
				
				foreach (var item in GetMatchingTokensForAutoList(parts, node.Children, currentPosition, currentSpan))
					yield return item;
			}
		}
		
		public bool ShouldParseTokenInSpan(Span span, SyntaxBoxToken token)
		{
			// Needs both switches on. It then accepts a null span, a span named in
			// EnabledBlockNames, or a span named by the token itself.
			return EnableTokens && EnableSyntaxHighlighting && (span == null || (this.EnabledBlockNames != null && this.EnabledBlockNames.Contains(span.spanDefinition.Name)) || (token != null && token.EnabledBlockNames != null && token.EnabledBlockNames.Contains(span.spanDefinition.Name)));
		}
		
		/// <summary>
		/// Returns the first token chain found from startPos. It returns null when no chain exists
		/// or when the chain would start after foundWord; exceptions also give null.
		/// </summary>
		protected internal virtual ScanResultWord[] GetNextWords(string text, int startPos, int textPositionInRow, Row row, Span currentSpan, ScanResultWord foundWord)
		{
			const ScanResultWord[] nullResult = null;
			
			if (!EnableSyntaxHighlighting || !EnableTokens || tokenNodeRoots == null || IsValidTokenChar == null || string.IsNullOrWhiteSpace(text) || startPos >= text.Length)
				return nullResult;
			
			try
			{
				if (foundWord.HasContent)
				{
					// Unless the syntax word is the member access character, only text before it
					// is searched, so a token can win only if it starts earlier.
					if (foundWord.Token != MemberAccessCharacter.ToString())
					{
						text = text.Substring(0, foundWord.Position);
					}				
				}
				
				if (string.IsNullOrWhiteSpace(text))
					return null;
				if (startPos >= text.Length) 
					return null;
				
				
				// Just after a member access character, the member name is skipped up to the next
				// separator, so the tail of a non-token chain is not matched on its own. Reaching
				// the end gives null.
				if (startPos > 0 && text[startPos - 1] == MemberAccessCharacter)
				{
					while (! Separators.Contains(text[startPos]))
					{
						startPos++;
						if (startPos >= text.Length)
							return null;
					}
				}
				
				ScanResultWord[] words;
				int maxStrtPos;
				maxStrtPos = startPos;
				// Each call moves maxStrtPos past one run of token characters. Runs with no token
				// are skipped and scanning goes on with the next run.
				while (GetNextWordForParsing(text, ref maxStrtPos, textPositionInRow, row, currentSpan, out words))
				{
					if (words == null)
						continue;
					// NOTE: the foundWord is later in the row
					if (foundWord.HasContent && words[0].Position > foundWord.Position)
						return null;
					return words;
				}
			}
			catch (InvalidOperationException)
			{
				// ignored 
			}
			catch (Exception e)
			{
				Logger.Error("Cannot get next words", e);
			}
			return null;
		}
		
		/// <summary>
		/// Reads one run of token characters and member access characters from startPos, split into
		/// parts at each member access character, and moves startPos to the run's end. Example:
		/// Foo.Bar( from 0 gives parts Foo and Bar and startPos 7. Returns false only when no run
		/// is left.
		/// </summary>
		bool GetNextWordForParsing(string text, ref int startPos, int textPositionInRow, Row row, Span currentSpan, out ScanResultWord[] words)
		{
			words = null;
			var foundWord = false;
			var position = 0;
			
			var parts = new List<string>();
			// Starts with one empty part so the first character has a part to append to. A
			// trailing member access character leaves an empty last part.
			parts.Add(string.Empty);
			
			int i;
			for (i = startPos; i < text.Length; i++)
			{
				var ch = text[i];
				
				if (!IsValidTokenChar(ch) && ch != MemberAccessCharacter)
				{
					if (foundWord)
						break;
				}
				else
				{
					if (!foundWord)
					{
						position = i;						
						foundWord = true;
					}
					
					// new member
					if (ch == MemberAccessCharacter)
					{
						parts.Add(string.Empty);
						continue;
					}
					
					parts[parts.Count - 1] += ch;
				}
			}
			
			if (foundWord)
			{
				var lastPosition = i;
				startPos = i;
				
				// The run's end, shifted by textPositionInRow into row columns, used for the
				// position checks.
				var currentPosition = new TextPoint(startPos + textPositionInRow, row.Index);
				var tokenList = GetMatchingTokensForParsing(parts, tokenNodeRoots, currentPosition, currentSpan);
				if (tokenList.Count > 0)
				{
					words = new ScanResultWord[tokenList.Count];	
					var nextPos = position;
					for (i = 0; i < tokenList.Count(); i++)
					{
						var token = tokenList[i];
						if (i > 0)
							nextPos += tokenList[i - 1].Text.Length + 1;
						words[i] = new ScanResultWord
						{
							HasContent = true,
							ParentList = token.Pattern.Parent,
							Pattern = token.Pattern,
							Position = nextPos,
							Token = token.Text,
							InfoTip = token.ToolTip,
						};
					}
				}
				else
				{
					int foundIndex;
					// No chain matched, so the earliest root token contained anywhere inside the
					// run is tried instead.
					var firstToken = GetFirstTokenInText(text.Substring(position, lastPosition - position), currentPosition, currentSpan, false, out foundIndex);
					if (firstToken != null)
					{
						words = new[]
						{
							new ScanResultWord
							{
								HasContent = true,
								ParentList = firstToken.Pattern.Parent,
								Pattern = firstToken.Pattern,
								Position = position + foundIndex,
								Token = firstToken.Text,
								InfoTip = firstToken.ToolTip,
							}
						};
					}
				}
				// Returns true even when words stays null, so the caller moves on to the next run.
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Picks one chain: first the longest, then the one whose last token has the highest
		/// GlobalPriority, then the highest LocalPriority within each LocalPriorityScope. Among any
		/// remaining ties, the first in enumeration order wins.
		/// </summary>
		IList<SyntaxBoxToken> GetMatchingTokensForParsing(List<string> text, IReadOnlyList<TreeNode<SyntaxBoxToken>> nodeList, TextPoint currentPosition, Span currentSpan)
		{
			var items = GetListMatchingTokensForParsing(text, nodeList, currentPosition, currentSpan).ToArray();
			
			if (items.Length == 0)
				return new List<SyntaxBoxToken>();
			
			var maxCount = items.Max(item => item.Count);
			items = items.Where(item => item.Count == maxCount).ToArray();
			var lastTokens = items.Select(item => item.Last()).ToArray();
			
			var maxGlobalPriority = lastTokens.Max(t => t.GlobalPriority);
			var firstToken = lastTokens.Where(token => token.GlobalPriority == maxGlobalPriority).GroupBy(token => token.LocalPriorityScope).SelectMany(group => {
				var maxLocalPriority = group.Max(t => t.LocalPriority);
				return group.Where(token => token.LocalPriority == maxLocalPriority);
			}).First();
			// Several chains may end in the same token; the first one is returned.
			return items.First(item => item.Last() == firstToken);
		}
	
		/// <summary>
		/// Only leaves are checked; inner nodes just recurse. For each node on a leaf's path that
		/// may start a chain, consecutive path nodes are compared with the parts. It yields a chain
		/// that matches all parts, or a shorter non-empty one ending at a node that has children.
		/// </summary>
		IEnumerable<IList<SyntaxBoxToken>> GetListMatchingTokensForParsing(List<string> text, IReadOnlyList<TreeNode<SyntaxBoxToken>> nodeList, TextPoint currentPosition, Span currentSpan)
		{
			if (nodeList == null || nodeList.Count == 0)
				yield break;
			if (text == null || text.Count == 0)
				yield break;
			
			foreach (var node in nodeList)
			{	
				if (node.Children.Count == 0)
				{
					var nodeListToCheck = node.ParentsAndItself;
					for (var i = 0; i < nodeListToCheck.Count; i++)
					{
						if (!nodeListToCheck[i].Item.CanExistAsFirstPart)
							continue;
						
						// check full sequence
						var matches = new List<SyntaxBoxToken>();
						TreeNode<SyntaxBoxToken> lastNode = null;
						for (var j = 0; i + j < nodeListToCheck.Count && j < text.Count; j++)
						{
							var n = nodeListToCheck[i + j];
							// An empty part, left by a trailing member access character, stops the
							// match at a node with children, so that node is not taken as
							// complete.
							if (text[j] == string.Empty && n.Children.Count > 0 // I.foo / I.Foo
							    || !n.Item.UseInParsing || !n.Item.TextEqualsTo(text[j]) ||
							    !ShouldParseTokenInSpan(currentSpan, n.Item) ||
							    !n.Item.IsValidInPosition(this, currentPosition))
								break;
							matches.Add(n.Item);
							lastNode = n;
						}
						
						// Example: parts Foo and Qux, where Foo has children but no child Qux,
						// still yield Foo alone; if Foo were a leaf, it would be skipped.
						if (matches.Count != text.Count && (matches.Count <= 0 || matches.Count >= text.Count || lastNode == null || lastNode.Children.Count <= 0))
							continue;
						yield return matches;
					}
					continue;
				}
				
				foreach (var item in GetListMatchingTokensForParsing(text, node.Children, currentPosition, currentSpan))
					yield return item;
			}
		}
		/// <summary>
		/// Searches only roots that may appear inside text and keeps the one at the lowest index,
		/// or the first root found when indexes are equal. foundIndex stays int.MaxValue when
		/// nothing matches. tokenNodeRoots must not be null.
		/// </summary>
		SyntaxBoxToken GetFirstTokenInText(string text, TextPoint currentPosition, Span currentSpan, bool forAutoList, out int foundIndex)
		{
			SyntaxBoxToken currentToken = null;
			foundIndex = int.MaxValue;
			foreach (var root in tokenNodeRoots.Where(root => root.Item.CanExistInText))
			{
				if (root.Item.CanExistInText)
				{
					if (forAutoList && !root.Item.UseInAutoList)
						continue;
					
					if (!forAutoList && !root.Item.UseInParsing)
						continue;
					
					// Uses the token's own string comparison, so case sensitivity follows the
					// token.
					var i = text.IndexOf(root.Item.Text, root.Item.StringComparisonType);
					
					if (i <= -1)
						continue;
					
					// A later or equal index cannot replace the current best.
					if (foundIndex <= i)
						continue;
						
					if (!ShouldParseTokenInSpan(currentSpan, root.Item))
						continue;
					
					// text ends at currentPosition, so its index i lies at this column of the row.
					if (!root.Item.IsValidInPosition(this, currentPosition.X - text.Length + i, currentPosition.Y))
						continue;
					
					foundIndex = i;
					currentToken = root.Item;
				}
			}
			return currentToken;
		}
		
		/// <summary>
		/// Builds the auto-list for the caret, with c being the typed character if there is one.
		/// Every path returns false, and the result is passed only through list, which stays null
		/// when the request ends early. i receives the column where the word being completed
		/// begins.
		/// </summary>
		public bool ProcessAutoList(char? c, Caret caret, out AutoListItemList list, out int i, out string autoListSelectedText)
		{
			list = null;
			i = caret.Position.X;
			autoListSelectedText = null;
			if (!EnableTokens || !EnableSyntaxHighlighting || tokenNodeRoots == null || tokenNodeRoots.Length == 0 || IsValidTokenChar == null)
				return false;
			// A typed character that is neither a token character, the member access character
			// nor a backspace ends the request.
			if (c.HasValue && c != '\b' && c != MemberAccessCharacter && !IsValidTokenChar(c.Value))
				return false;
			
			string leftOfCaret;
			var parts = SplitLeftOfCarret(c, caret, false, out leftOfCaret);
			// An invalid character at or before the caret ends the request, but an empty line or a
			// trailing member access character asks for an empty last part.
			if (parts.Count == 0 && leftOfCaret.Length > 0 && leftOfCaret[leftOfCaret.Length - 1] != MemberAccessCharacter && !char.IsWhiteSpace(leftOfCaret[leftOfCaret.Length - 1]))
				return false;
			// Example: Foo. gives the single part Foo, so an empty part is added to ask for Foo's
			// members.
			if (parts.Count == 0 || leftOfCaret.Length > 0 && leftOfCaret[leftOfCaret.Length - 1] == MemberAccessCharacter)
				parts.Add(string.Empty);
			
			var lastPart = parts.Last();
			// The word being typed starts this many characters before the end of the text left of
			// the caret, which includes the typed character.
			i = Math.Max(0, leftOfCaret.Length - lastPart.Length);
			
			var span = GetSpanAt(caret.CurrentRow, caret.Position.X);
			var candidates = GetMatchingTokensForAutoList(parts, tokenNodeRoots, caret.Position, span).ToList();
			// When nothing is found in the tree, the earliest root token inside the last part is
			// offered alone.
			if (candidates.Count == 0 && lastPart.Length > 0)
			{
				int foundIndex;
				// lastPart ends where the text left of the caret, with the typed character, ends.
				var firstToken = GetFirstTokenInText(lastPart, new TextPoint(leftOfCaret.Length, caret.Position.Y), span, true, out foundIndex);
				if (firstToken != null)
					candidates.Add(firstToken);
			}
			
			// Built even when empty, with lastPart as the typed prefix.
			list = new AutoListItemList(lastPart, candidates);
			return false;
		}
		
		[CanBeNull]
		static Span GetSpanAt(Row row, int column)
		{
			// The span of the word ending at or containing the column before the caret; null when
			// the row holds no parsed words.
			Word found = null;
			foreach (Word word in row)
			{
				if (found == null || word.Column < column)
					found = word;
			}
			return found != null ? found.Span : null;
		}
		
		/// <summary>
		/// Returns the parts left of the caret, with the typed character appended. leftOfCaret is
		/// set in every case, including when the result is empty.
		/// </summary>
		protected List<string> SplitLeftOfCarret(char? c, Caret caret, bool includeMemberAccessCharacters, out string leftOfCaret)
		{
			var text = caret.CurrentRow.Text;
			var position = caret.Position;
			// A caret past the row text gives no parts and an empty leftOfCaret.
			if (position.X > text.Length)
			{
				leftOfCaret = string.Empty;
				return new List<string>();
			}
			
			leftOfCaret = text.Substring(0, position.X);	
			
			// Backspace adds nothing. With no typed character, the caret must be at the row end or
			// before a space; otherwise the next check returns no parts.
			if (c != '\b' && (c != null || text.Length > position.X && text[position.X] != ' '))
			{
				if ((c == null || !IsValidTokenChar(c.Value)) && c != MemberAccessCharacter)
					return new List<string>();
				
				leftOfCaret += c.Value;
			}
			
			return SplitText(leftOfCaret, includeMemberAccessCharacters);
		}
		
		/// <summary>
		/// Splits text into member parts. Example: x Foo.Ba gives Foo and Ba, because the space
		/// clears what came before. With includeMemberAccessCharacters true, a.b gives a, the
		/// character, and b.
		/// </summary>
		public List<string> SplitText(string text, bool includeMemberAccessCharacters = false)
		{
			var result = new List<string>();
			var append = true;
			var rightSide = true;
			foreach (var ch in text)
			{
				if (ch == MemberAccessCharacter) // new member
				{
					// rightSide is true at the start and right after a member access character, so
					// a leading or doubled one discards the parts so far: a..b gives b.
					if (rightSide)
						result.Clear();
					else if (includeMemberAccessCharacters)
						result.Add(ch.ToString());
					
					append = true;
					rightSide = !rightSide;
				}
				else if (IsValidTokenChar(ch))
				{
					if (append)
						result.Add(string.Empty);
					result[result.Count - 1] += ch;
					append = false;
					rightSide = false;
				}
				else // invalid char
				{
					result.Clear();
					append = true;
					rightSide = false;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// The default never cancels; subclasses may ask for a full reparse before a line is
		/// parsed.
		/// </summary>
		protected virtual void BeforeParse(out bool cancelAndParseAll)
		{
			cancelAndParseAll = false;
		}
		
		internal void SetSyntaxFromEmbeddedResource()
		{
			if (EnableSyntaxHighlighting && !string.IsNullOrWhiteSpace(SyntaxResourceName) && ResourceAssembly != null && Document != null)
			{
				if (Document.SetSyntaxFromEmbeddedResource(ResourceAssembly, SyntaxResourceName))
				{
					return;
				}
			}
			// Reached when highlighting is off, when the name, assembly or document is missing, or
			// when loading reports failure. The null definition stops InternalParseLine from
			// parsing.
			SyntaxDefinition = null;
		}
		
		/// <summary>
		/// Reduces candidate tokens to one auto-list item using the same priority rules as parsing.
		/// An empty list gives the default value.
		/// </summary>
		internal static AutoListItem ChooseToken(List<SyntaxBoxToken> list, bool addLowPriorityItemsToToolTip)
		{
			if (list.Count == 0)
				return default(AutoListItem);
			if (list.Count == 1)
				return new AutoListItem(list.First());
			
			var maxGlobalPriority = list.Max(t => t.GlobalPriority);
			var finalList = list.Where(token => token.GlobalPriority == maxGlobalPriority).GroupBy(token => token.LocalPriorityScope).SelectMany(group => {
				var maxLocalPriority = group.Max(t => t.LocalPriority);
				return group.Where(token => token.LocalPriority == maxLocalPriority);
			}).ToList();
			
			AutoListItem item;
			if (finalList.Count == 1)
			{
				var t = finalList.First();
				item = new AutoListItem(t);
			}
			else
			{
				var toolTip = "Ambiguous name:";
				foreach (var token in finalList)
				{
					toolTip += Environment.NewLine + token.Definition;
					// The count includes the token itself, so the location is added only when
					// another remaining token has the same definition, ignoring case.
					if (finalList.Count(t => string.Equals(token.Definition, t.Definition, StringComparison.InvariantCultureIgnoreCase)) > 1 && !string.IsNullOrWhiteSpace(token.AssemblyLocation))
					{
						toolTip += " ( in " + token.AssemblyLocation + " )";
					}
				}
				
				// The item takes the pattern list shared by most remaining tokens. On equal counts
				// the first group wins, since OrderByDescending keeps the original order.
				var bestMatch = finalList.GroupBy(token => token.Pattern.Parent).Select(group => new { PatternList = group.Key, Count = group.Count(), FirstToken = group.First() }).OrderByDescending(t => t.Count).First();
				item = new AutoListItem { HasAmbiguity = true, Style = bestMatch.PatternList.Style, Pattern = bestMatch.FirstToken.Pattern, Text = bestMatch.FirstToken.Text, ToolTip = toolTip };
			}
			
			if (addLowPriorityItemsToToolTip)
			{
				// Except also drops duplicates, so a token listed twice appears only once.
				var otherTokens = list.Except(finalList).ToList();
				if (otherTokens.Count > 0)
				{
					var toolTip = Environment.NewLine + Environment.NewLine + "See also:";
					foreach (var token in otherTokens)
					{
						toolTip += Environment.NewLine + token.Definition;
						if (otherTokens.Count(t => string.Equals(token.Definition, t.Definition, StringComparison.InvariantCultureIgnoreCase)) > 1 && !string.IsNullOrWhiteSpace(token.AssemblyLocation))
						{
							toolTip += " ( in " + token.AssemblyLocation + " )";
						}
					}
					item.ToolTip += toolTip;
				}
			}
			return item;
		}
		
		/// <summary>
		/// Finds the first error location that contains the word. Positions are passed one-based,
		/// with row index and column each plus one. Any exception counts as no error.
		/// </summary>
		Tuple<TokenLocation, Func<string>> GetError(Word word)
		{
			try
			{
				return errorInfo == null
					? null
					: errorInfo.FirstOrDefault(e => e.Item1.IsInside(word.Row.Index + 1, word.Column + 1));
			}
			catch
			{
				// ignored
				return null;
			}
		}
	}
}
