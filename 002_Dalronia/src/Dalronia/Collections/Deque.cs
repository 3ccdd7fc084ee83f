/*
 * Keeps a double-ended queue in a circular array of capacity+1 slots. front is the free slot just
 * before the first element and back is the free slot just after the last. Pushes write into the
 * free slot and move the index outward with wraparound, while pops move it inward and return the
 * slot. A push that makes the indices meet only sets a flag, and the next push doubles the
 * capacity first.
 */
using System;

namespace Dalronia.Collections
{
  internal class Deque<T>
  {
    int front;
    int back;
    
    T[] array;  
    /// <summary>
    /// Set when a push leaves front == back; cleared by pops, Clear and Reserve.
    /// </summary>
    bool reserv = false;
    int capacity = 8;  

    public Deque()
    {
      this.array = new T[capacity+1];
      this.front = 0;
      this.back = 1;
    }
    
    public Deque(int capacity)
    {
      if(capacity<=0)
        throw new Exception("Incorrect capacity value");
      
      this.capacity = capacity;
      
      this.array = new T[capacity+1];
      this.front = 0;
      this.back = 1;
    }

    /// <summary>
    /// Runs only while front == back. Slots 0..back-1 keep their place, and the run front+1..old
    /// capacity moves to the end of the larger array. Example: growing from 8 to 16 with front =
    /// back = 3 copies slots 0-2 in place and slots 4-8 to 12-16, and front becomes 16-8+3 = 11.
    /// </summary>
    void Reserve()
    {
      reserv = false;
      int last_capacity = capacity;
      capacity = capacity*2;
      
      T[] arr_res = new T[capacity+1];

      Array.Copy(this.array, 0, arr_res, 0, back);
      Array.Copy(this.array, front+1, arr_res, capacity-last_capacity+front+1, last_capacity-front);
      
      front = capacity-last_capacity+back;

      array = arr_res;
    }

    public bool Empty
    {
      // The second test covers front at the last slot while back has wrapped to 0.
      get
      { return ( (back == front+1) || (front-capacity == back) )   ? true : false; }
    }

    public int Count
    {
      get
      { if(back > front)
          return back - front-1;
        else return  (capacity-front)+back;
      }
    }

    public T First
    {
      get
      {
        if(Empty)
          throw new Exception("Deque is empty");
        
        return (front == capacity) ? array[0] : (T)array[front+1];
      }
    }
    
    public T Last
    {
      get
      {
        if(Empty)
          throw new Exception("Deque is empty");

        return (back == 0) ?  array[capacity] : (T)array[back - 1];
      }
    }

    public T PopFront()
    {
      if(Empty)
        throw new Exception("Deque is empty");
      
      reserv = false;
      return array[front = ((front == capacity) ? 0 : (front+1))];
    }

    public T PopBack()
    {
      if(Empty)
        throw new Exception("Deque is empty");

      reserv = false;
      return array[back = ((back == 0) ? capacity : (back-1))];
    }
    
    public void PushFront(T val)
    {
      if(reserv)
        Reserve();

      array[front] = val;
      
      if(front == 0)
        front = capacity;
      else
        front--;
      
      // Meeting indices mean every slot except the shared free one holds an element, so the array
      // is full.
      if(front == back)
        reserv = true;
    }

    public void PushBack(T val)
    {
      if(reserv)
        Reserve();

      array[back] = val;
      
      if(back == capacity)
        back = 0;
      else
        back++;
      if(back == front)
        reserv = true;
    }

    public void Clear()
    {
      // Returns to the constructed empty positions and keeps the current array and capacity.
      front = 0;
      back = 1;
      reserv = false;
    }

    /// <summary>
    /// accessing to Deque's elements
    /// </summary>
    /// <param name="idx">index</param>
    public T this[int idx]
    {
      get
      {
        if(Count < idx)
          throw new Exception("Deque doesn't contain " + idx.ToString() + " elements");
        
        // The slot after front is index 0, wrapping modulo capacity+1. For example, capacity 8,
        // front 7 and idx 2 give (7+1+2)%9 = 1.
        return (T)array[(front+1+idx)%(capacity+1)];
      }
    }
  }
}
