/*
 * Builds a capped list of autocomplete entries from a set of tokens, ranked against the typed
 * input. Tokens are first grouped by their lowercased text, then each group is turned into one
 * AutoListItem through FsSyntaxBoxParserWithTokens.ChooseToken. An exact match of the input comes
 * first, then keys starting with it, then the remaining keys, stopping at fifty items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Alsing.SourceCode;

namespace lanviTor.Windows.SyntaxBox
{
    internal struct AutoListItem
    {
        public string Text;
        public string ToolTip;
        public bool HasAmbiguity;
        public bool NonSelectable;
        public TextStyle Style;
        public Image AutoListImage;
        public Pattern Pattern;
        public SyntaxBoxToken SyntaxBoxToken;

        /// <summary>
        /// Copies the token's display fields and keeps the token itself; HasAmbiguity always starts
        /// false here.
        /// </summary>
        public AutoListItem(SyntaxBoxToken token)
        {
            Text = token.Text;
            AutoListImage = token.AutoListImage;
            Style = token.Style;
            ToolTip = token.ToolTip;
            HasAmbiguity = false;
            SyntaxBoxToken = token;
            Pattern = token.Pattern;
            NonSelectable = token.NonSelectable;
        }

        public override string ToString()
        {
            return Text + "(" + ToolTip + ")";
        }
    }

    public class AutoListItemList : IEnumerable<AutoListItem>
    {
        /// <summary>
        /// Caps how many items are built and also sets the list's initial capacity.
        /// </summary>
        private const int MAX = 50;
        /// <summary>
        /// Keys are lowercased token text, so tokens differing only in case share one list, e.g.
        /// "Print" and "print" both go under "print".
        /// </summary>
        private readonly Dictionary<string, List<SyntaxBoxToken>> tokenDictionary = new Dictionary<string, List<SyntaxBoxToken>>();
        private readonly List<AutoListItem> items = new List<AutoListItem>(MAX);
        private readonly string inputLowerCase;

        public AutoListItemList(string input, IEnumerable<SyntaxBoxToken> items)
        {
            // When either argument is null, nothing is built and Count stays 0.
            if (items == null || input == null) return;
            inputLowerCase = input.ToLower(CultureInfo.CurrentCulture);
            foreach (var item in items)
            {
                AddToDictionary(item);
            }
            CrateItems();
        }

        private void AddToDictionary(SyntaxBoxToken newItem)
        {
            var s = newItem.Text.ToLower(CultureInfo.CurrentCulture);
            List<SyntaxBoxToken> tokens;
            if (!tokenDictionary.TryGetValue(s, out tokens))
            {
                tokens = new List<SyntaxBoxToken>();
                tokenDictionary.Add(s, tokens);
            }
            tokens.Add(newItem);
        }

        private void CrateItems()
        {
            // With empty input there is no ranking: one item per key is added until MAX is
            // reached.
            if (inputLowerCase == string.Empty)
            {
                foreach (var keyValuePair in tokenDictionary)
                {
                    if(items.Count>=MAX)break;
                    items.Add(FsSyntaxBoxParserWithTokens.ChooseToken(keyValuePair.Value, true));
                }
                return;
            }
            {
                var added = new List<string>();
                List<SyntaxBoxToken> tokens;
                // For input "Pr" with keys "print", "private" and "for", no exact key exists, so
                // "print" and "private" are added next and "for" last.
                if (tokenDictionary.TryGetValue(inputLowerCase, out tokens))
                {
                    items.Add(FsSyntaxBoxParserWithTokens.ChooseToken(tokens,true));
                    added.Add(inputLowerCase);
                }
                foreach (var keyValuePair in tokenDictionary)
                {
                    if(items.Count>=MAX)return;
                    // The inequality test keeps the exact match from being added a second time.
                    if (keyValuePair.Key != inputLowerCase && keyValuePair.Key.StartsWith(inputLowerCase, StringComparison.CurrentCultureIgnoreCase))
                    {
                        items.Add(FsSyntaxBoxParserWithTokens.ChooseToken(keyValuePair.Value,true));
                        added.Add(keyValuePair.Key);
                    }
                }
                foreach (var keyValuePair in tokenDictionary)
                {
                    if(items.Count>=MAX)return;
                    // Keys placed by the two earlier passes are skipped, so each key yields at
                    // most one item.
                    if (!added.Contains(keyValuePair.Key))
                    {
                        items.Add(FsSyntaxBoxParserWithTokens.ChooseToken(keyValuePair.Value,true));                        
                    }
                }
            }
        }

        /// <summary>
        /// Only the built items are removed; the token dictionary is kept and the list is not
        /// rebuilt.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        public int Count
        {
            get { return items.Count; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<AutoListItem>)this).GetEnumerator();
        }

        IEnumerator<AutoListItem> IEnumerable<AutoListItem>.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
