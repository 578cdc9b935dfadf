/*
 * Turns a serialized citation, made of <citation.keyN>/<citation.valueN> tag pairs plus optional
 * <citation._name> tags, into a key/value dictionary and derives search terms from it.
 * decomposeCitrusCite does the parsing. extractXLink and setParallel each call it and then probe
 * the dictionary for the keys of known citation shapes. extractXLink normalizes each term it
 * builds with strip_subsections and postProcessSearchTerm before returning it. Every method except
 * getJurisdictionOfOpenDocument is virtual, so a derived worker can replace single steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Minerex.AbstractDocLibrary;
using Minerex.Common.Data;
namespace Minerex.Common.Utilities
{
  /// <summary>
  /// Class Name:  ManagedCiteWorker
  /// Description: Base class for managed citation processing
  /// </summary>
  public class ManagedCiteWorker
  {
    #region Public methods

    /// <summary>
    /// Returns an empty dictionary, not null, for null or empty input. Indexed pairs are read
    /// first; a pair with an empty key is skipped and the first value of a repeated key wins. When
    /// populateCitrusCite is false, the four underscore tags are then added under bare names, e.g.
    /// &lt;citation._current_format&gt;Full.CFR_Citation&lt;/citation._current_format&gt; adds
    /// current_format = Full.CFR_Citation, unless a pair already supplied that key.
    /// </summary>
    public virtual Dictionary<string, string> decomposeCitrusCite(string str, bool populateCitrusCite = false)
    {
      Dictionary<string, string> knvp = new Dictionary<string, string>();

      if (string.IsNullOrEmpty(str))
      {
        return knvp;
      }

      string[] knvpValues = { "original_string", "current_string", "full_string", "current_format" };

      //Look for new format citation
      Regex regexCitationKeyValue =
        new Regex("<citation\\.key\\d{1,3}>(.*?)</citation\\.key\\d{1,3}><citation\\.value\\d{1,3}>([^<]*)</citation\\.value\\d{1,3}>");
      // A match needs a key tag immediately followed by a value tag; the digit indexes on the four
      // tags are not checked against each other, and a value ends at the first '<'.
      Match mCitationKeyValue = regexCitationKeyValue.Match(str);

      while (mCitationKeyValue.Success)
      {
        // The ContainsKey check keeps the first value and stops Dictionary.Add from throwing on a
        // repeated key.
        if (!string.IsNullOrEmpty(mCitationKeyValue.Result("$1")) && !knvp.ContainsKey(mCitationKeyValue.Result("$1")))
        {
          knvp.Add(mCitationKeyValue.Result("$1"), mCitationKeyValue.Result("$2"));
        }
        mCitationKeyValue = mCitationKeyValue.NextMatch();
      }

      if (!populateCitrusCite)
      {
        foreach (string tmpKey in knvpValues)
        {
          // (.+?) needs at least one character, and only the first occurrence of each tag is read.
          Regex regexKeyTag =
            new Regex("<citation\\._" + tmpKey + ">(.+?)</citation\\._" + tmpKey + ">");
          mCitationKeyValue = regexKeyTag.Match(str);

          if (mCitationKeyValue.Success && !knvp.ContainsKey(tmpKey))
          {
            knvp.Add(tmpKey, mCitationKeyValue.Result("$1"));
          }
        }

      }

      return knvp;
    }

    /// <summary>
    /// Tries citation shapes in a fixed order and returns the first that yields a term: reporter
    /// chain, unreported case, U.S.C., state statute, CFR, looseleaf, procedural rules, Federal
    /// Register, constitution, U.S.S.G., PERB, and finally current_string. Each successful branch
    /// also writes the term to tabName. citationPin is set only by the reporter and unreported-case
    /// branches. A missing key read with the indexer throws, and the catch then returns an empty
    /// string, possibly after tabName or citationPin were already changed.
    /// </summary>
    public virtual string extractXLink(string str, ref string tabName, out string citationPin)
    {
      Dictionary<string, string> knvp = decomposeCitrusCite(str);
      string subFormat = "Reporter.";
      string searchString = "";
      bool isConduct = true;
      citationPin = "";

      try
      {
        // Walks Reporter., Reporter.NextReporter., and so on while each level has a Volume or
        // PubDom.PubDom key. searchString takes the first level that yields text, and later
        // parallel levels are visited but ignored.
        while (isConduct)
        {
          isConduct = false;

          // Builds 'volume name page', e.g. Volume 123, Name F.3d, FirstPage 456 gives '123 F.3d
          // 456'. With no page key, ' 1' is appended.
          if (knvp.ContainsKey(subFormat + "Volume"))
          {
            string tmpStr = knvp[subFormat + "Volume"];
            if (knvp.ContainsKey(subFormat + "Name"))
            {
              tmpStr = tmpStr + " " + knvp[subFormat + "Name"];
            }
            else if (knvp.ContainsKey(subFormat + "NameAdmin"))
            {
              tmpStr = tmpStr + " " + knvp[subFormat + "NameAdmin"];
            }
            if (knvp.ContainsKey(subFormat + "FirstPage"))
            {
              tmpStr = tmpStr + " " + knvp[subFormat + "FirstPage"];
            }
            else if (knvp.ContainsKey(subFormat + "__PinPages.First"))
            {
              tmpStr = tmpStr + " " + knvp[subFormat + "__PinPages.First"];
            }
            else if (knvp.ContainsKey(subFormat + "Reporter.__PinParas"))
            {
              tmpStr = tmpStr + " " + knvp[subFormat + "Reporter.__PinParas"];
            }
            else
            {
              tmpStr = tmpStr + " 1"; //Append substitude Pin cite.
            }

            if (searchString.Length == 0)
            {
              searchString = tmpStr;
              // The pin is read from the top-level Reporter keys, not from the level being
              // processed.
              if (knvp.ContainsKey("Reporter.__PinPages.First"))
              {
                citationPin = knvp["Reporter.__PinPages.First"];
              }
              else if (knvp.ContainsKey("Reporter.__PinParas"))
              {
                citationPin = knvp["Reporter.__PinParas"];
              }

            }
            isConduct = true;

          }
          //Currently do not cover parallel cite
          else if (knvp.ContainsKey(subFormat + "PubDom.PubDom"))
          {
            if (searchString.Length == 0)
            {
              searchString = knvp[subFormat + "PubDom.PubDom"];
              if (knvp.ContainsKey(subFormat + "PubDom.__PinParas"))
                citationPin = knvp[subFormat + "PubDom.__PinParas"];
            }
            isConduct = true;
          }

          subFormat = subFormat + "NextReporter.";
        }

        // A reporter-based term takes precedence over every shape below.
        if (searchString.Length > 0)
        {
          postProcessSearchTerm(ref searchString);
          tabName = searchString;
          return searchString;
        }

        // Nothing inside this loop sets isConduct back to true, so it makes one pass over the
        // UnreportedCase keys. A database value containing TELBENO or WL qualifies. The pin comes
        // from the level's own text, e.g. '..., at *3' gives 'at *3', and the term is the database
        // string itself.
        subFormat = "UnreportedCase";
        isConduct = true;
        while (isConduct)
        {
          isConduct = false;


          if ((knvp.ContainsKey(subFormat + ".Database") && (knvp[subFormat + ".Database"].IndexOf("TELBENO", StringComparison.Ordinal) != -1 || knvp[subFormat + ".Database"].IndexOf("WL", StringComparison.Ordinal) != -1)) ||
            (knvp.ContainsKey(subFormat + ".Next.Database") && (knvp[subFormat + ".Next.Database"].IndexOf("TELBENO", StringComparison.Ordinal) != -1 || knvp[subFormat + ".Next.Database"].IndexOf("WL", StringComparison.Ordinal) != -1)))
          {
            string tmpStr = knvp[subFormat];
            Regex pinReg = new Regex("(at\\s*\\**\\d+)");
            if (pinReg.Match(tmpStr).Success)
            {
              citationPin = pinReg.Match(tmpStr).Result("$1");
            }

            // .Database is preferred over .Next.Database.
            tabName = knvp.ContainsKey(subFormat + ".Database") ? knvp[subFormat + ".Database"] : knvp[subFormat + ".Next.Database"];

            postProcessSearchTerm(ref tabName);
            return tabName;

          }

          subFormat = subFormat + ".Next";
        }

        // e.g. volume 42 and section 1983(a) give '42 U.S.C. §1983(a)'. strip_subsections drops
        // '(a)' and postProcessSearchTerm spaces the symbol, giving '42 U.S.C. § 1983'.
        if (knvp.ContainsKey("USCCodeCitation") && knvp.ContainsKey("USCCodeCitation.USCTitleAndCode.Volume") && knvp.ContainsKey("USCCodeCitation.__SectionOrSections.SectionNumberList.SectionNumberScalarOrRange.SectionNumber"))
        {
          subFormat = "USCCodeCitation";
          tabName = knvp[subFormat + ".USCTitleAndCode.Volume"] + " U.S.C. §" +
                    knvp[
                      subFormat +
                      ".__SectionOrSections.SectionNumberList.SectionNumberScalarOrRange.SectionNumber"];
          tabName = strip_subsections(tabName);
          postProcessSearchTerm(ref tabName);
          return tabName;
        }
        // The default term is the whole statute text with subsections stripped and whitespace
        // collapsed. The branches below rebuild it for particular states when their component keys
        // exist. Of those, only the Texas branch runs postProcessSearchTerm again.
        if (knvp.ContainsKey("StateStatute"))
        {
          tabName = strip_subsections(knvp["StateStatute"]);
          tabName = Regex.Replace(tabName, @"\s+", " ");
          postProcessSearchTerm(ref tabName);
          if (knvp.ContainsKey("StateStatute.NewYorkCodeSubject") && knvp.ContainsKey("StateStatute.__SectionOrSections"))
          {
            tabName = "N.Y. " + knvp["StateStatute.NewYorkCodeSubject"] + " " + strip_subsections(knvp["StateStatute.__SectionOrSections"]);
          }
          else if (knvp.ContainsKey("StateStatute.CaliforniaCodeSubject") && knvp.ContainsKey("StateStatute.__SectionOrSections"))
          {
            tabName = "Cal. " + knvp["StateStatute.CaliforniaCodeSubject"] + " " + strip_subsections(knvp["StateStatute.__SectionOrSections"]);
          }
          else if (knvp.ContainsKey("StateStatute.NY") && tabName.IndexOf(knvp["StateStatute.NY"], StringComparison.Ordinal) == -1)
          {
            tabName = knvp["StateStatute.NY"] + " " + tabName;
          }
          else if (knvp.ContainsKey("StateStatute.Cal") && tabName.IndexOf(knvp["StateStatute.Cal"], StringComparison.Ordinal) == -1)
          {
            tabName = knvp["StateStatute.Cal"] + " " + tabName;
          }
          else if (knvp.ContainsKey("StateStatute.Fla") && knvp.ContainsKey("StateStatute.Statutes") && knvp.ContainsKey("StateStatute.__SectionOrSections"))
          {
            tabName = knvp["StateStatute.Fla"] + " " + knvp["StateStatute.Statutes"] + " " + strip_subsections(knvp["StateStatute.__SectionOrSections"]);
            // Glues § to the preceding word, e.g. 'Fla.', 'Stat.', '§ 768.81' give 'Fla. Stat.§
            // 768.81'.
            tabName = tabName.Replace("  §", " §").Replace(" §", "§");
          }
          else if (knvp.ContainsKey("StateStatute.TexasCodeSubject") && knvp.ContainsKey("StateStatute.__SectionOrSections") && knvp.ContainsKey("StateStatute.Code") &&
            knvp.ContainsKey("current_format") && knvp["current_format"] == "Id.IdTexasStatute")
          {
            tabName = "Tex. " + knvp["StateStatute.TexasCodeSubject"] + " " + knvp["StateStatute.Code"] + " " + strip_subsections(knvp["StateStatute.__SectionOrSections"]);
            postProcessSearchTerm(ref tabName);
          }
          return tabName;
        }
        if (knvp.ContainsKey("current_format") && knvp["current_format"] == "Full.CFR_Citation")
        {
          // Falls back to full_string; if neither key exists, the lookup throws into the catch.
          tabName = strip_subsections(knvp.ContainsKey("current_string") ? knvp["current_string"] : knvp["full_string"]);
          postProcessSearchTerm(ref tabName);
          return tabName;
        }
        if (knvp.ContainsKey("UnreportedCase.Database") && knvp["UnreportedCase.Database"].IndexOf("TELBENO", StringComparison.Ordinal) != -1)
        {
          tabName = knvp["UnreportedCase.Database"];
          postProcessSearchTerm(ref tabName);
          return tabName;
        }
        if (knvp.ContainsKey("LooseleafCase"))
        {
          tabName = knvp["LooseleafCase"];
          postProcessSearchTerm(ref tabName);
          return tabName;
        }
        if (knvp.ContainsKey("current_format"))
        {
          // Cuts the rule number at its first '(', so '26(b)(1)' becomes '26', and appends it to
          // ProcRules with no separator. The Id form with all four component keys is rebuilt with
          // spaces.
          if (knvp["current_format"] == "Full.ProceduralRules" || knvp["current_format"] == "Id.ProceduralRulesId")
          {
            string rule = string.Empty;
            if (knvp.TryGetValue("__RuleNumberList.__RuleNumber", out rule))
            {
              int sectionIndex;
              if ((sectionIndex = rule.IndexOf('(')) != -1)
              {
                rule = rule.Substring(0, sectionIndex);
              }
              tabName = knvp["ProcRules"] + rule;
              if (knvp["current_format"] == "Id.ProceduralRulesId"
                  && knvp.ContainsKey("ProcRules.Federal")
                  && knvp.ContainsKey("ProcRules.Rules")
                  && knvp.ContainsKey("ProcRules.Criminal")
                  && knvp.ContainsKey("ProcRules.Procedure"))
              {
                tabName = knvp["ProcRules.Federal"] + " " + knvp["ProcRules.Rules"] + " " + knvp["ProcRules.Criminal"] + " " + knvp["ProcRules.Procedure"] + " " + rule;
              }
              postProcessSearchTerm(ref tabName);
              return tabName;
            }
          }
        }
        // e.g. 85 and 1234 give '85 Fed. Reg. 1234'; without FirstPage the term keeps its trailing
        // space.
        if (knvp.ContainsKey("FRCite"))
        {
          tabName = knvp["FRCite.FRVolume"] + " Fed. Reg. ";

          if (knvp.ContainsKey("FRCite.FirstPage"))
          {
            tabName = tabName + knvp["FRCite.FirstPage"];
          }
          postProcessSearchTerm(ref tabName);
          return tabName;
        }
        if (knvp.ContainsKey("ConstitutionName") && knvp.ContainsKey("AmendArtSecClauses"))
        {
          tabName = knvp["ConstitutionName"] + knvp["AmendArtSecClauses"];
          postProcessSearchTerm(ref tabName);
          return tabName;
        }
        if (knvp.ContainsKey("USSG") && knvp.ContainsKey("__SectionOrSections"))
        {
          tabName = "U.S.S.G. " + knvp["__SectionOrSections"];
          postProcessSearchTerm(ref tabName);
          return tabName;
        }
        // Takes current_string from the first 'PERB' up to the first comma or '[', trimmed, e.g.
        // '..., PERB Order 12, at 3' gives 'PERB Order 12'.
        if (knvp.ContainsKey("PERB") && knvp.ContainsKey("current_string") && knvp["current_string"].IndexOf("PERB") > -1)
        {
          tabName = knvp["current_string"].Substring(knvp["current_string"].IndexOf("PERB"));
          if (tabName.IndexOfAny(",[".ToCharArray()) > -1)
          {
            tabName = tabName.Substring(0, tabName.IndexOfAny(",[".ToCharArray())).Trim();
          }
          postProcessSearchTerm(ref tabName);
          return tabName;
        }
        if (knvp.ContainsKey("current_string"))
        {
          tabName = strip_subsections(knvp["current_string"]);
          postProcessSearchTerm(ref tabName);
          return tabName;
        }

        // No shape matched: tabName is left as passed in.
        return "";
      }
      catch (Exception)
      {
        return "";
      }
    }


    /// <summary>
    /// Returns the _CITRUS_JURISDICTION document variable if present, otherwise 'The Bluebook®',
    /// the same text as PsychConstants.BLUEBOOK_WITH_TRADEMARK. The key comparison is exact and
    /// case-sensitive.
    /// </summary>
    public string getJurisdictionOfOpenDocument(AbstractDoc aDoc)
    {
      string jurisdiction = "The Bluebook®";

      foreach (string key in aDoc.variables.Keys)
      {
        if (key.Equals("_CITRUS_JURISDICTION"))
        {
          jurisdiction = aDoc.variables[key];
          break;
        }
      }
      return jurisdiction;
    }

    /// <summary>
    /// Replaces each dash variant with a space, then gives every § exactly one space on each side,
    /// e.g. '28 U.S.C.§1332' becomes '28 U.S.C. § 1332'. Other spacing is not collapsed or trimmed.
    /// </summary>
    public virtual void postProcessSearchTerm(ref string theString)
    {
      //Get rid of leftover dashes.
      theString = Regex.Replace(theString, "[" + PsychConstants.DASH_PACKAGE + "]", " ");

      //Remove any space preceding section symbol or after.  This was implented after WL ignored the pincite as 'Basic Search Terms not found.'
      theString = Regex.Replace(theString, @"\s*§\s*", " § ");
    }

    /// <summary>
    /// Walks the reporter chain like extractXLink but keeps every level: the first 'volume name
    /// page' is the primary term, which is not returned. Each later term goes into parallel, joined
    /// with '; ', and sets isParallel. For example, levels '10 X 5' and '20 Y 7' give parallel '20
    /// Y 7'. pattern receives current_format, and the walk runs only when that contains
    /// 'CaseCitation'.
    /// </summary>
    public virtual void setParallel(string str, out bool isParallel, out string parallel, out string pattern)
    {
      Dictionary<string, string> knvp = decomposeCitrusCite(str);
      isParallel = false;
      parallel = "";
      pattern = "";
      if (knvp == null || !knvp.ContainsKey("current_format"))
      {
        return;
      }

      string subFormat = "Reporter.";
      string searchString = "";
      pattern = knvp["current_format"];
      bool isConduct = true;

      //Confine processing under Full.CaseCitation or FullShort.CaseCitation for now.  
      //Other formats like Short.CaseCitation can use Parallel or not.
      if (pattern.IndexOf("CaseCitation", StringComparison.Ordinal) != -1)
      {
        while (isConduct)
        {
          isConduct = false;

          if (knvp.ContainsKey(subFormat + "Volume"))
          {
            string tmpStr;
            if (knvp.ContainsKey(subFormat + "Name"))
            {
              tmpStr = knvp[subFormat + "Volume"] + " " + knvp[subFormat + "Name"];
            }
            else if (knvp.ContainsKey(subFormat + "NameAdmin"))
            {
              tmpStr = knvp[subFormat + "Volume"] + " " + knvp[subFormat + "NameAdmin"];
            }
            else
            {
              // isConduct is still false, so continue ends the walk and later reporters are not
              // read.
              continue;
            }

            if (knvp.ContainsKey(subFormat + "FirstPage"))
            {
              tmpStr = tmpStr + " " + knvp[subFormat + "FirstPage"];
            }
            else if (knvp.ContainsKey(subFormat + "__PinPages.First"))
            {
              tmpStr = tmpStr + " " + knvp[subFormat + "__PinPages.First"];
            }
            else
            {
              tmpStr = tmpStr + " 1"; //Append substitude Pin cite.
            }

            if (searchString.Length == 0)
            {
              searchString = tmpStr;
            }
            else if (!isParallel)
            {
              parallel = tmpStr;
              isParallel = true;
            }
            else
            {
              parallel = parallel + "; " + tmpStr;
            }

            isConduct = true;

          }
          else if (knvp.ContainsKey(subFormat + "PubDom"))
          {
            if (searchString.Length == 0)
            {
              searchString = knvp[subFormat + "PubDom"];
            }
            else if (!isParallel)
            {
              isParallel = true;
              parallel = knvp[subFormat + "PubDom"];
            }
            else
            {
              parallel = parallel + "; " + knvp[subFormat + "PubDom"];
            }

            isConduct = true;
          }

          subFormat = subFormat + "NextReporter.";
        }

      }
    }

    /// <summary>
    /// Repeatedly removes one trailing piece and trims until nothing matches. A piece is a
    /// parenthesized part with optional punctuation after it, a bracketed part, subd/subdivision
    /// with an optional number, et seq., or one comma or space. For example, '§ 1983(a)(2), et
    /// seq.' loses 'et seq.', then '(2),', then '(a)', leaving '§ 1983'. Every single-quote variant
    /// then becomes an ASCII apostrophe.
    /// </summary>
    public virtual string strip_subsections(string str)
    {
      if (string.IsNullOrEmpty(str))
      {
        return str;
      }

      string tmpStr;
      Regex subRegex = new Regex("([" + PsychConstants.DASH_PACKAGE + "]?\\([^\\)]+\\)[.;:,\\s]?|\\[[^\\]]+\\][.;:,\\s]?|subds?\\.?(ivisions?)?\\s*(\\d+)?|et\\.?\\s*seq\\.?|[, \\u00a0])$");
      Match mSubs = subRegex.Match(str);
      while (mSubs.Success)
      {
        str = subRegex.Replace(str, "").Trim();
        mSubs = subRegex.Match(str);
      }
      tmpStr = Regex.Replace(str, "[" + PsychConstants.SINGLE_QUOTES + "]", "'");
      str = tmpStr;

      return str;
    }


    //OrderByDescending
    public virtual IEnumerable<string> sortByLength(IEnumerable<string> e)
    {
      // Deferred LINQ query, longest first; equal lengths keep input order because
      // OrderByDescending is stable.
      return e.OrderByDescending(s => s.Length);
    }
    #endregion Public methods
  }
}
