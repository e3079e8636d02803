/*
 * Wraps late-bound dynamic objects in typed classes, each holding one object and rejecting null at
 * construction. Block enumerates its object and BlockReference calls its object's GetAttributes,
 * wrapping every item as an Entity in a new list, so each call re-reads the object. BlockReference
 * forwards Name and InsertionPoint to its object.
 */
using System;
using System.Collections.Generic;

namespace AutoCADWrapper
{
	public class Block
	{
		#region Private properties
		private dynamic _block;
		#endregion

		public Block(dynamic block)
		{
			if (block == null)
			{
				throw new ArgumentException("Parameter block can't be null.", "block");
			}

			_block = block;
		}

		public IEnumerable<Entity> GetEntities()
		{
			var entities = new List<Entity>();

			// A null item makes the Entity constructor throw, which aborts the whole call.
			foreach (dynamic ent in _block)
			{
				var entity = new Entity(ent);
				entities.Add(entity);
			}

			return entities;
		}
	}

	public class BlockReference
	{
		#region Private properties
		private dynamic _blockRef;
		#endregion

		#region  Properties
		public string Name
		{
			get
			{
				return _blockRef.Name;
			}
			set
			{
				_blockRef.Name = value;
			}
		}

		public double[] InsertionPoint
		{
			get
			{
				return _blockRef.InsertionPoint;
			}
		}
		#endregion

		public BlockReference(dynamic blockRef)
		{
			if (blockRef == null)
			{
				throw new ArgumentException("Parameter blockRef can't be null.", "blockRef");
			}

			_blockRef = blockRef;
		}

		public void SetInsertionPoint(double[] insertionPoint)
		{
			// Only the first three elements are copied into a fresh array, so extra elements are
			// dropped and fewer than three throws IndexOutOfRangeException.
			var newInsertionPoint = new double[] { insertionPoint[0], insertionPoint[1], insertionPoint[2] };
			_blockRef.InsertionPoint = newInsertionPoint;
		}

		public IEnumerable<Entity> GetAttributes()
		{
			var attributes = new List<Entity>();

			foreach (dynamic attr in _blockRef.GetAttributes())
			{
				var attribute = new Entity(attr);
				attributes.Add(attribute);
			}

			return attributes;
		}
	}

	public class Entity
	{
		#region Private properties
		private dynamic _entity;
		#endregion

		public Entity(dynamic entity)
		{
			if (entity == null)
			{
				throw new ArgumentException("Parameter entity can't be null.", "entity");
			}

			_entity = entity;
		}
	}
}
