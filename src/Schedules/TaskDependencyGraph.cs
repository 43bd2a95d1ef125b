using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Infragistics.Controls.Schedules
{
	internal class TaskDependencyGraph
	{
		#region Private Members

		Dictionary<ProjectTask, Vertex> _verticesByTask;
		HashSet<Vertex> _verticiesNotDependingOnOthersSet;
		HashSet<Vertex> _currentComponentVertices = new HashSet<Vertex>();

		#endregion //Private Members

		#region Constructor

		/// <summary>
		/// This constructs a task dependency graph from any task in a project.
		/// </summary>
		/// <param name="anyTaskInProject">Any task in a project.</param>
		/// <param name="predecessorFirstOrdering">Whether to verify the predecessor first order. Otherwise successor first order.</param>
		/// <param name="dependencyBeingAdded">A dependency link that could be added. It's passed so we can check for circular dependencies.</param>
		/// <param name="summariesDependOnSubtasks">Whether summary parents should depend on their subtasks.</param>
		/// <param name="ignoredDependencies">A list of dependencies that aren't added to the graph, such as the presenter link spacing task dependencies.</param>
		private TaskDependencyGraph(ProjectTask anyTaskInProject, bool predecessorFirstOrdering, bool summariesDependOnSubtasks,
			ProjectTaskDependency dependencyBeingAdded = null, HashSet<ProjectTaskDependency> ignoredDependencies = null)
		{
			// Find the root/project and get the project tasks.
			while (anyTaskInProject.Parent != null)
				anyTaskInProject = anyTaskInProject.Parent;

			this._verticesByTask = new Dictionary<ProjectTask, Vertex>();
			this._verticiesNotDependingOnOthersSet = new HashSet<Vertex>();

			anyTaskInProject.IterateTasks(iterateSummaryTasks: true, action: (task) =>
			{
				var sourceVertex = this.GetVertex(task, true);

				if (summariesDependOnSubtasks)
				{
					var parent = task.Parent;
					if (parent != null)
					{
						this.AddDependencyRelationship(sourceVertex, this.GetVertex(parent, true), null);
					}
				}

				task.IterateCurrentAndAncestorDependencies(!predecessorFirstOrdering, (dependency) =>
				{
					if (ignoredDependencies != null && ignoredDependencies.Contains(dependency))
						return true;

					var other = predecessorFirstOrdering ? dependency.To : dependency.From;
					this.AddDependencyRelationshipRecursive(sourceVertex, other, dependency);

					return true;
				});
			});

			// Account for the link being added.
			if (dependencyBeingAdded != null)
			{
				var source = (!predecessorFirstOrdering) ? dependencyBeingAdded.To : dependencyBeingAdded.From;
				var dependentTask = (predecessorFirstOrdering) ? dependencyBeingAdded.To : dependencyBeingAdded.From;

				source.IterateTasks(true, (subTask) =>
				{
					this.AddDependencyRelationshipRecursive(this.GetVertex(subTask, true), dependentTask, dependencyBeingAdded);
				});
			}
		}
		#endregion //Constructor

		#region Private methods

		private void AddDependencyRelationshipRecursive(Vertex source, ProjectTask dependentTask, ProjectTaskDependency dependency)
		{
			dependentTask.IterateTasks(true, (subTask) =>
			{
				this.AddDependencyRelationship(source, this.GetVertex(subTask, true), dependency);
			});
		}

		private void AddDependencyRelationship(Vertex source, Vertex dependent, ProjectTaskDependency dependency)
		{
			if (!dependent.DoesDependOnOthers)
				this._verticiesNotDependingOnOthersSet.Remove(dependent);

			source.AddDependent(dependent, dependency);
		}

		private void AddDependentsRecursive(Vertex vertex, Tuple<HashSet<Vertex>, HashSet<ProjectTaskDependency>> dependents, bool predecessorFirstOrdering)
		{
			// Avoid infinite recursion
			if (vertex.PerformedSecondPass)
				return;

			// Avoid infinite recursion
			vertex.PerformedSecondPass = true;
			this._currentComponentVertices.Add(vertex);

			foreach (var kvp in vertex.Dependents)
			{
				var dependent = kvp.Key;
				if (dependent.PerformedSecondPass && !this._currentComponentVertices.Contains(dependent))
					continue;
				this.AddDependentsRecursive(dependent, dependents, predecessorFirstOrdering);

				var links = kvp.Value;
				foreach (var link in links)
				{
					if (link == null)
						continue;

					dependents.Item2.Add(link);

					var from = this.GetVertex(link.From, false);
					if (from != null)
						dependents.Item1.Add(from);

					var to = this.GetVertex(link.To, false);
					if (to != null)
						dependents.Item1.Add(to);
				}
			}
		}

		private Vertex GetVertex(ProjectTask task, bool forceGet = true)
		{
			Vertex vertex;
			if (!this._verticesByTask.TryGetValue(task, out vertex))
			{
				if (!forceGet)
					return null;

				vertex = new Vertex(task);
				this._verticesByTask.Add(task, vertex);
				this._verticiesNotDependingOnOthersSet.Add(vertex);
			}

			return vertex;
		}

		private static bool IsCycle(HashSet<Vertex> stronglyConnectedComponent)
		{
			// cycle
			if (stronglyConnectedComponent.Count > 1)
				return true;

			// no cycle
			if (stronglyConnectedComponent.Count == 0)
				return false;

			var first = stronglyConnectedComponent.First();
			return first.Dependents.ContainsKey(first);
		}

		[Flags]
		enum TraversalState
		{
			Default = 0,
			PerformedFirstPass = 1,
			PerformedSecondPass = 2
		}

		private void RemoveVertex(Vertex vertex)
		{
			this._verticesByTask.Remove(vertex.Task);
		}

		private static void SortAncestorsWithPostOrderTraversal(IEnumerable<Vertex> verticies, List<Vertex> sortedVertices)
		{
			foreach (var vertex in verticies)
			{
				if (vertex.PerformedFirstPass)
					continue;

				vertex.PerformedFirstPass = true;
				// With post-order traversal, visit the child tasks before the parent.

				if (vertex.DoesDependOnOthers)
				{
					SortAncestorsWithPostOrderTraversal(vertex.DependsUponVertices.Keys, sortedVertices);
				}

				sortedVertices.Add(vertex);
			}
		}
		
		private void SortNonCircularReferences(Queue<Vertex> verticiesNotDependingOnOthersQueue,
			List<ProjectTask> orderedTasks)
		{
			/*
			 * The basic idea is to start off with the nodes with no incoming vertices (ie the tasks that
			 * don't depend on any other tasks. then go to each vertex of its, then once you've handled
			 * all of those vertex's depdencies, move onto them.
			 */
			while (verticiesNotDependingOnOthersQueue.Count > 0)
			{
				/*
				 * Add the task to the sorted list because we know it has no incoming edges (no dependencies)
				 */
				var vertex = verticiesNotDependingOnOthersQueue.Dequeue();

				orderedTasks.Add(vertex.Task);

				// Then find all the dependent tasks that depend on this one.
				if (vertex.HasDependents)
				{
					var predecessors = new List<KeyValuePair<Vertex, HashSet<ProjectTaskDependency>>>(vertex.Dependents);
					
					/*
					 * But we can't iterate over the dependencies that depend upon this vertex while removing them, 
					 * so we have those dependent tasks in a separate list that we can if the tasks they depend upon
					 * have been sorted/put in such an order that their dependencies come earlier in the array.
					 */
					for (int i = 0; i < predecessors.Count; i++)
					{
						var dependentKvp = predecessors[i];
						var dependent = dependentKvp.Key;
						vertex.RemoveDependency(dependent);

						if (!dependent.DoesDependOnOthers)
						{
              verticiesNotDependingOnOthersQueue.Enqueue(dependent);
						}
					}
				}

				this.RemoveVertex(vertex);
			}
		}

		#endregion //Private methods

		#region Internal methods

        public static List<ProjectTask> TopologicalSort(ProjectTask anyTaskInProject, bool predecessorFirstOrdering)
        {
            var graph = new TaskDependencyGraph(anyTaskInProject, predecessorFirstOrdering, summariesDependOnSubtasks: true);
            ReadOnlyCollection<ProjectTask> dependencyCycle;
            ReadOnlyCollection<ProjectTaskDependency> linksCausingCycle;
            return graph.TopologicalSort(predecessorFirstOrdering, out dependencyCycle, out linksCausingCycle);
        }

        /// <summary>
        /// This semi-topologically sorts the tasks. It also attempts to detect circular dependencies.
        /// </summary>
        /// <param name="anyTaskInProject">Any task in the project.</param>
        /// <param name="predecessorFirstOrdering">Whether to verify the predecessor first order. Otherwise successor first order.</param>
        /// <param name="dependencyBeingAdded">A dependency link that could be added. It's passed so we can check for circular dependencies.</param>
        /// <param name="summariesDependOnSubtasks">Whether summary parents should depend on their subtasks.</param>
        /// <param name="ignoredDependencies">A list of dependencies that aren't added to the graph, such as the presenter link spacing task dependencies.</param>
        /// <param name="dependencyCycle">Out. Tasks in the dependency cycle.</param>
        /// <param name="linksCausingCycle">Out. Links in the dependency cycle.</param>
        public static List<ProjectTask> TopologicalSort(ProjectTask anyTaskInProject, bool predecessorFirstOrdering, bool summariesDependOnSubtasks,
			ProjectTaskDependency dependencyBeingAdded, HashSet<ProjectTaskDependency> ignoredDependencies,
			out ReadOnlyCollection<ProjectTask> dependencyCycle, out ReadOnlyCollection<ProjectTaskDependency> linksCausingCycle)
		{
			var graph = new TaskDependencyGraph(anyTaskInProject, predecessorFirstOrdering, summariesDependOnSubtasks,
				dependencyBeingAdded, ignoredDependencies);

			return graph.TopologicalSort(predecessorFirstOrdering, out dependencyCycle, out linksCausingCycle);
		}

        private List<ProjectTask> TopologicalSort(bool predecessorFirstOrdering, out ReadOnlyCollection<ProjectTask> dependencyCycle, out ReadOnlyCollection<ProjectTaskDependency> linksCausingCycle)
        {
            List<ProjectTask> sortedList;

            // Tasks that depend on others...
            List<ProjectTask> dependencyCycleList = null;
            List<ProjectTaskDependency> linksCausingCycleList = null;

            // Sort the non circular stuff first
            var verticiesNotDependingOnOthersQueue = new Queue<Vertex>(this._verticiesNotDependingOnOthersSet);
            sortedList = new List<ProjectTask>();

            this.SortNonCircularReferences(verticiesNotDependingOnOthersQueue, sortedList);

            // If all tasks were sorted then there aren't any cycles
            if (this._verticesByTask.Count != 0)
            {
                var orderedVertices = new List<Vertex>();
                SortAncestorsWithPostOrderTraversal(this._verticesByTask.Values, orderedVertices);

                var orderedStronglyConnectedComponents = new Stack<Tuple<HashSet<Vertex>, HashSet<ProjectTaskDependency>>>();
                for (int i = orderedVertices.Count - 1; i >= 0; i--)
				{
					var vertex = orderedVertices[i];
					if (vertex.PerformedSecondPass)
						continue;

					var dependents = new Tuple<HashSet<Vertex>, HashSet<ProjectTaskDependency>>(new HashSet<Vertex>(), new HashSet<ProjectTaskDependency>());
					this._currentComponentVertices.Clear();
					this.AddDependentsRecursive(vertex, dependents, predecessorFirstOrdering);

					orderedStronglyConnectedComponents.Push(dependents);
				}

                while (orderedStronglyConnectedComponents.Count != 0)
				{
					var stronglyConnectedComponent = orderedStronglyConnectedComponents.Pop();

					if (IsCycle(stronglyConnectedComponent.Item1))
					{
						if (dependencyCycleList == null)
							dependencyCycleList = new List<ProjectTask>();

						if (linksCausingCycleList == null)
							linksCausingCycleList = new List<ProjectTaskDependency>();

						var stronglyConnectedList = new List<ProjectTask>();

						foreach (var dependency in stronglyConnectedComponent.Item1)
						{
							stronglyConnectedList.Add(dependency.Task);
						}

						dependencyCycleList.AddRange(stronglyConnectedList);
						linksCausingCycleList.AddRange(stronglyConnectedComponent.Item2);
					}
                }

                // Remove everything that was topologically sorted.
                for (int i = 0; i < orderedVertices.Count; i++)
				{
					this.RemoveVertex(orderedVertices[i]);
				}
            }

            if (dependencyCycleList != null)
			{
				dependencyCycle = new ReadOnlyCollection<ProjectTask>(dependencyCycleList);
			}
			else
				dependencyCycle = null;

			if (linksCausingCycleList != null)
			{
				linksCausingCycle = new ReadOnlyCollection<ProjectTaskDependency>(linksCausingCycleList);
			}
			else
				linksCausingCycle = null;

			return sortedList;
		}
		#endregion //Internal methods

		#region Vertex
		private class Vertex
		{
			#region Private Members

			Dictionary<Vertex, HashSet<ProjectTaskDependency>> _dependsUpon;
			Dictionary<Vertex, HashSet<ProjectTaskDependency>> _dependents;
			readonly ProjectTask _task;

			TraversalState _traversalState;

			#endregion //Private Members

			#region Constructor

			public Vertex(ProjectTask task)
			{
				this._task = task;
			}
			#endregion //Constructor

			#region Internal methods

			public void AddDependent(Vertex dependent, ProjectTaskDependency link)
			{
				HashSet<ProjectTaskDependency> links;

				if (!this.Dependents.TryGetValue(dependent, out links))
				{
					links = new HashSet<ProjectTaskDependency>();
					this.Dependents.Add(dependent, links);
				}

				links.Add(link);

                if (!dependent.DependsUponVertices.TryGetValue(this, out links))
				{
					links = new HashSet<ProjectTaskDependency>();
					dependent.DependsUponVertices.Add(this, links);
				}

				links.Add(link);
			}

			bool GetTraversalState(TraversalState traversalStateFlag)
			{
				return (_traversalState & traversalStateFlag) != TraversalState.Default;
			}

			public void RemoveDependency(Vertex dependent)
			{
				if (this._dependents != null)
				{
					this._dependents.Remove(dependent);

					if (dependent._dependsUpon != null)
					{
						dependent._dependsUpon.Remove(this);
					}
				}
			}

			void SetTraversalState(TraversalState traversalStateFlag, bool set)
			{
				if (set)
					_traversalState |= traversalStateFlag;
				else
					_traversalState &= ~traversalStateFlag;
			}
			#endregion //Internal methods

			#region Internal properties

			public Dictionary<Vertex, HashSet<ProjectTaskDependency>> DependsUponVertices
			{
				get
				{
					if (_dependsUpon == null)
						_dependsUpon = new Dictionary<Vertex, HashSet<ProjectTaskDependency>>();

					return _dependsUpon;
				}
			}

			public Dictionary<Vertex, HashSet<ProjectTaskDependency>> Dependents
			{
				get
				{
					if (_dependents == null)
						_dependents = new Dictionary<Vertex, HashSet<ProjectTaskDependency>>();

					return _dependents;
				}
			}

			public bool DoesDependOnOthers
			{
				get
				{
					return _dependsUpon != null && _dependsUpon.Count > 0;
				}
			}

			public bool HasDependents
			{
				get
				{
					return _dependents != null && _dependents.Count != 0;
				}
			}

			public ProjectTask Task
			{
				get { return this._task; }
			}
			#endregion //Internal properties

			#region Vertex-having-been-visited properties

			public bool PerformedFirstPass
			{
				get
				{
					return GetTraversalState(TraversalState.PerformedFirstPass);
				}
				set
				{
					SetTraversalState(TraversalState.PerformedFirstPass, value);
				}
			}

			public bool PerformedSecondPass
			{
				get
				{
					return GetTraversalState(TraversalState.PerformedSecondPass);
				}
				set
				{
					SetTraversalState(TraversalState.PerformedSecondPass, value);
				}
			}
			#endregion //Vertex-having-been-visited properties
		}
		#endregion //Vertex
	}
}
