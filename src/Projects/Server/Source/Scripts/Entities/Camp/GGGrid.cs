/*
 * Fixed-size 2D grid stored as data[y, x], with dimensions holding (width, height). Outside the
 * grid, Get returns default(T) and Set does nothing, so callers can probe neighbors past the edges
 * without bounds checks.
 */
using System;
using UnityEngine;

namespace BrataRen.MergeDragons {
	[Serializable]
	public class GGGrid<T> {
		public T[,] data;
		public GGIndex dimensions { get; set; }
		
		public GGGrid() { }

		public GGGrid(int width, int height) {
			dimensions = new GGIndex(width, height);
			data = new T[height, width];
		}

		public GGGrid(GGIndex dimensions) {
			this.dimensions = dimensions;
			data = new T[dimensions.y, dimensions.x];
		}

		public GGGrid(T[,] data) {
			this.data = data;
			// Width comes from the second array dimension and height from the first, matching the
			// [y, x] layout.
			dimensions = new GGIndex(data.GetLength(1), data.GetLength(0));
		}

		public void Init(Func<GGIndex, T> getData) {
			GGIndex.Enumerate(GGIndex.zero, new GGIndex(dimensions.x, dimensions.y), index => Set(index, getData(index)));
		}

		public bool InBounds(GGIndex index) {
			return index.x >= 0 && index.y >= 0 && index.x < dimensions.x && index.y < dimensions.y;
		}

		public T Get(GGIndex index) {
			if (InBounds(index)) {
				return data[index.y, index.x];
			} else {
				return default(T);
			}
		}

		public void Set(GGIndex index, T val) {
			if (InBounds(index)) {
				data[index.y, index.x] = val;
			}
		}

		public void Enumerate(Action<GGIndex, T> fn) {
			GGIndex.Enumerate(GGIndex.zero, dimensions, index => {
				fn(index, Get(index));
			});
		}


	}
}
