// Stand-in for the model classes of the TinCan (xAPI) library RusticiSoftware.TinCanAPILibrary (not
// served by any registry here): a learning-activity statement (id, actor, verb, object, context) held
// as plain objects; TinCanJsonConverter writes it as xAPI JSON with these property names.
using System;
using System.Collections.Generic;

namespace RusticiSoftware.TinCanAPILibrary.Model
{
    public class Statement
    {
        public Statement(Actor actor, StatementVerb verb, Activity activity, Context context)
        {
            Id = Guid.NewGuid();
            Actor = actor;
            Verb = verb;
            Object = activity;
            Context = context;
        }

        /// <summary>
        /// The statement's UUID, new for each statement, as xAPI identifies a statement.
        /// </summary>
        public Guid Id { get; set; }
        public Actor Actor { get; set; }
        public StatementVerb Verb { get; set; }
        public Activity Object { get; set; }
        public Context Context { get; set; }
    }

    /// <summary>
    /// An xAPI agent identified by an account on a home page.
    /// </summary>
    public class Actor
    {
        public Actor(string name, AgentAccount account)
        {
            Name = name;
            Account = account;
        }

        public string ObjectType
        {
            get { return "Agent"; }
        }

        public string Name { get; set; }
        public AgentAccount Account { get; set; }
    }

    public class AgentAccount
    {
        public string HomePage { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A verb: its id and its display name in one language.
    /// </summary>
    public class StatementVerb
    {
        public StatementVerb(Uri id, string locale, string display)
        {
            Id = id;
            Display = new LanguageMap();
            Display.Add(locale, display);
        }

        public Uri Id { get; set; }
        public LanguageMap Display { get; set; }
    }

    public class Activity
    {
        public string ObjectType { get; set; }
        public string Id { get; set; }
        public ActivityDefinition Definition { get; set; }
    }

    public class ActivityDefinition
    {
        public Uri Type { get; set; }
        public LanguageMap Name { get; set; }
        public Dictionary<Uri, object> Extensions { get; set; }
    }

    /// <summary>
    /// Texts keyed by language tag, e.g. "en-US".
    /// </summary>
    public class LanguageMap : Dictionary<string, string>
    {
    }

    public class Context
    {
        public Context(ContextActivities contextActivities)
        {
            ContextActivities = contextActivities;
        }

        public ContextActivities ContextActivities { get; set; }
    }

    public class ContextActivities
    {
        public Activity Parent { get; set; }
    }
}
