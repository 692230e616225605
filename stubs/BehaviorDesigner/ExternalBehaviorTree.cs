// Stand-in for Behavior Designer's ExternalBehaviorTree asset: own code. The asset is a bundle's
// ".asset" file that the engine stand-in reads ({"type": "ExternalBehaviorTree", ...}); the tree
// is given as plain data, the list of tasks that the BehaviorTree steps through in order (a
// sequence), each with its field values:
//
//   {
//     "type": "ExternalBehaviorTree",
//     "variables": { "MoveSpeed": 3, "AttackDistance": 4 },
//     "tasks": [
//       { "task": "RandomTransforms", "Transforms": "$Points", "Result": "$Target" },
//       { "task": "FindPathMove", "Target": "$Target", "MoveSpeed": "$MoveSpeed", "ArriveDistance": 0.2 },
//       { "task": "GetDistance", "Target1": "$SelfTransform", "Target2": "$Player", "Distance": "$Distance",
//         "FC": { "operation": "LessThan", "float2": "$AttackDistance" } },
//       { "task": "PlaySkeleton", "Target": "$SkeletonAnim", "Track": 0, "AnimName": "attack",
//         "WaitForComplete": true, "SendEvent": true },
//       { "task": "SendMessage", "method": "ThrowBomb" },
//       { "task": "Wait", "seconds": 1.5 },
//       { "task": "PlayIdle", "Target": "$SkeletonAnim" }
//     ]
//   }
//
// "task" names a task class of the game (a subclass of Action or Conditional, by class name), or
// one of three small stand-ins of the package's own tasks: "Wait" ("seconds", game time),
// "SendMessage" ("method", optional "arg": sends it to the tree's object and succeeds) and
// "WaitForEvent" ("event": runs until the tree receives that event through SendEvent). The other
// keys set the task's fields by name (public or not). A shared-variable field takes "$Name", the
// tree variable of that name (made on first use, with its start value from "variables" if given;
// BehaviorTree.SetVariable replaces it), or a plain value for a variable of its own. A field that
// holds a nested object (such as GetDistance's FloatComparison) takes an object of its fields.
// Other values are read as in the prefab form. Shared-variable and nested-task fields that the
// data leaves out are made empty, as the package's editor would.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using StandIn;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class ExternalBehaviorTree : ScriptableObject
    {
        private readonly TreeData tasks = new TreeData();
        private readonly TreeData variables = new TreeData();

        internal JsonArray TaskData { get { return tasks.m_node as JsonArray ?? new JsonArray(); } }
        internal JsonObject VariableData { get { return variables.m_node as JsonObject ?? new JsonObject(); } }
        internal Func<string, Type, object> Reference { get { return tasks.m_reference; } }

        /// <summary>Keeps a part of the asset's data as it was read, for the tree to build from.</summary>
        private sealed class TreeData : ICustomData
        {
            internal JsonNode m_node;
            internal Func<string, Type, object> m_reference;

            public void Read(JsonNode node, Func<string, Type, object> reference)
            {
                m_node = node == null ? null : node.DeepClone();
                m_reference = reference;
            }
        }
    }
}
