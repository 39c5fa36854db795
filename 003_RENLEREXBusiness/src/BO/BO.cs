/*
 * Base for the business objects. Each instance gets the shared Log and Configurator singletons and
 * the Exists and IsDirty flags. It also gets logging helpers that stamp every entry with the
 * current configurator user. The in-memory rule list supports lookup, add, remove and replace by
 * name. Subclasses fill _rules when they load and use these helpers rather than editing the list
 * directly.
 */
using System;
using System.Collections.Generic;
using ConfiguratorAdaptor;
using RENLEREX.Common;
using RENLEREX.Business;

namespace RENLEREX.Business.BO
{
    public class BO
    {
        protected Log Log = Log.Instance;
        protected Configurator Configurator = Configurator.Instance;

        /// <summary>
        /// Read on every log call, so logging needs Configurator.User to be set.
        /// </summary>
        protected string AppUserIdentity { get { return Configurator.User.Username; } }
        
        public bool Exists { get; set; }
        public bool IsDirty { get; set; }
        protected List<Rule> _rules = new List<Rule>(0);

        public BO()
        {
            Exists = false;
            IsDirty = false;
            // Reset is virtual and runs from this constructor, before any derived constructor
            // body.
            Reset();
        }

        protected virtual void Reset()
        {
            
        }

        protected void LogInfo(string msg, string method = null)
        {
            Log.Info(msg, AppUserIdentity, method);
        }

        protected void LogWarning(string msg, string method = null)
        {
            Log.Warning(msg, AppUserIdentity, method);
        }

        protected void LogError(string msg = null, string method = null)
        {
            // A null message is logged as the text "Error".
            if (msg == null)
                Log.Error("Error", AppUserIdentity, method);
            else
                Log.Error(msg, AppUserIdentity, method);
        }

        protected void LogException(Exception ex, string method = null)
        {
            Log.Exception(ex, AppUserIdentity, method, "");
        }

        protected void LogAccessViolation(string method)
        {
            Log.AccessViolation(AppUserIdentity, method);
        }

        protected virtual Rule GetRule(string ruleName)
        {
            int index = -1;
            return GetRule(ruleName, ref index);
        }
        /// <summary>
        /// The index ends as the matching rule's position or -1. With rules named A, B and C,
        /// looking up B returns that rule with index 1. If names repeat, the first match wins.
        /// </summary>
        protected virtual Rule GetRule(string ruleName, ref int index)
        {
            index = -1;
            foreach (Rule rule in _rules)
            {
                ++index;
                if (rule.Name.IsEqual(ruleName))
                    return rule;
            }

            index = -1;
            return null;
        }

        protected virtual void AddRule(Rule newRule)
        {
            // A duplicate name gets the local time appended in the pattern " [yyyy-MM-dd
            // HH:mm:ss]" before the rule is added at the end of the list.
            if (GetRule(newRule.Name) != null)
            {
                newRule.Name = newRule.Name + " [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]";
            }
            _rules.Add(newRule);
        }
        protected virtual void RemoveRule(string ruleName)
        {
            Rule rule = GetRule(ruleName);
            if (rule != null)
            {
                _rules.Remove(rule);
            }
        }
        protected virtual void ReplaceRule(string ruleName, Rule newRule)
        {
            // if the new rule name is different to the passed rule name, and the new rule name already exists, need to rename it
            if (!ruleName.IsEqual(newRule.Name) && GetRule(newRule.Name) != null)
            {
                newRule.Name = newRule.Name + " [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]";
            }
            int index = -1;
            // If ruleName is not in the list, nothing is replaced, although newRule may already
            // have been renamed above.
            if (GetRule(ruleName, ref index) != null)
            {
                _rules[index] = newRule;
            }
        }
    }
}
