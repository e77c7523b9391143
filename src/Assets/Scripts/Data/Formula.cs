/*
 * Turns an infix formula string into a postfix token list and evaluates it on demand. Read
 * tokenizes the text with StripParameter and orders the tokens by operator precedence into
 * mStorage. Evaluate runs that list on a float stack, reading variable tokens through
 * Parameter.Get. The result is cached and recomputed only after Overwrite, Reset or a matching
 * SetCustomValue sets mNeedReevaluation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Formula
{
  public Formula() 
  {
  }  
  
  /// <summary>
  /// Replaces the whole expression with one constant, so the next Evaluate returns exactly this
  /// value.
  /// </summary>
  public void Overwrite(float value)
  {
    mStorage.Clear();
    mStorage.Add(new Parameter(value));
    mNeedReevaluation = true;    
  }

  /// <summary>
  /// Only marks the cache stale, so that player or ability values read by Get are fetched again on
  /// the next Evaluate.
  /// </summary>
  public void Reset()
  {
    mNeedReevaluation = true;
  }

  /// <summary>
  /// Updates every _n token with this index; if none matches, the flag stays unset and the cached
  /// result is kept.
  /// </summary>
  public void SetCustomValue(int index, float value)
  {
    for (int i = 0; i < mStorage.Count; ++i)
    {
      Parameter param = mStorage[i];
      if ((param.mType == Parameter.Type.CustomValue) && (param.mIndex == index))
      {
        param.mValue = value;
        mNeedReevaluation = true;
      }
    }
  }

  public float Evaluate(Player player = null, AbilityBase ability = null)
  {
    // While the cache is valid, the player and ability arguments are ignored and the stored result
    // is returned.
    if (!mNeedReevaluation || (mStorage.Count == 0))
    {
      return mValue;
    }
    mNeedReevaluation = false;
    Stack<float> stack = new Stack<float>();
    for (int i = 0; i < mStorage.Count; ++i)
    {
      Parameter p = mStorage[i];
      switch (p.mType)
      {
        case Parameter.Type.Scalar:
        case Parameter.Type.CustomValue:
          stack.Push(p.mValue);
          break;
        case Parameter.Type.Operator:
          if (p.mOperator == '~')
          {
            // negation operator indicate the top element of the stack is the only target
            float top = stack.Pop();
            stack.Push(-top);
          }
          else
          {
            // The right operand was pushed last, so it is popped first: for 10 4 - the result is
            // 10 - 4 = 6.
            float right = stack.Pop();
            float left = stack.Pop();
            switch (p.mOperator)
            {
              case '+':
                stack.Push(left + right);
                break;
              case '-':
                stack.Push(left - right);
                break;
              case '*':
                stack.Push(left * right);
                break;
              case '/':
                stack.Push(left / right);
                break;
            }
          }
          break;
        default:
          // Variable tokens take their value from Get; unrecognised names (Nothing) push 0.
          stack.Push(p.Get(player, ability));
          break;
      }
    }
    mValue = stack.Pop();
    return mValue;
  }
  
  /// <summary>
  /// Appends to mStorage without clearing it. Example "-2*3": the leading '-' becomes '~', 2 is
  /// output, and '*' (2) does not outrank '~' (3), so '~' is emitted first, giving 2 ~ 3 * = -6.
  /// </summary>
  public void Read(string str)
  {
    int n = 0;
    Parameter prev = null;
    Stack<Parameter> stackSymbol=new Stack<Parameter>();
    while (n < str.Length)
    {
      Parameter p = StripParameter(str, ref n, prev);
      prev = p;            
      switch (p.mType)
      {
        case Parameter.Type.Operator:
          if (p.mOperator == '(')
          {
            stackSymbol.Push(p);
          }
          else if (p.mOperator == ')')
          {
            bool found = false;
            // Emits operators until the matching '(', which is popped but never written to the
            // output.
            while (!found && (stackSymbol.Count > 0))
            {
              Parameter top = stackSymbol.Peek();
              if (top.mOperator == '(')
              {
                found = true;
              }
              else
              {
                mStorage.Add(top);
              }
              stackSymbol.Pop();
            }
            if (!found)
            {
              Debug.LogError("error reading formula " + str);
            }
          }
          else
          {
            // ascending precedence
            while (stackSymbol.Count > 0)
            {
              char top = stackSymbol.Peek().mOperator;
              // The strict comparison pops operators of equal precedence, making them
              // left-associative: 8-3-2 becomes 8 3 - 2 - = 3. '(' has precedence 0, so it stops
              // the popping.
              if (Precedence(p.mOperator) > Precedence(top))
              {
                break;
              }
              mStorage.Add(stackSymbol.Pop());
            }
            stackSymbol.Push(p);
          }
          break;
        default:
          mStorage.Add(p);
          break;
      }      
    }
    while (stackSymbol.Count > 0)
    {
      mStorage.Add(stackSymbol.Pop());
    }
  }

  /// <summary>
  /// Stops at the first non-digit, non-dot character without consuming it. Example "2.5": value 2,
  /// decimals 0.1 * 5, result 2.5. A second dot only sets the flag again.
  /// </summary>
  private float ScalarFromString(string str, ref int index)
  {
    float value=0.0f;
    float decimals=0.0f;
    float decimalsFactor=0.1f;
    bool dotFound=false;
    while (index < str.Length)
    {
      char c = str[index];
      if ((c >= '0') && (c <= '9'))
      {
        int digit = c - '0';
        if (dotFound)
        {
          decimals+= (decimalsFactor * digit);
          decimalsFactor*=0.1f;
        }
        else
        {
          value*=10;
          value+=digit;
        }
      }
      else if (c == '.')
      {
        dotFound=true;
      }
      else
      {
        break;
      }
      index++;
    }      
    return value+decimals;
  }

  /// <summary>
  /// Characters outside the recognised sets, such as spaces, are skipped. A name starts with a
  /// lowercase letter or '_' and may then contain digits; the character that ends it is not
  /// consumed.
  /// </summary>
  private Parameter StripParameter(string str, ref int index, Parameter prev)
  {
    string name=string.Empty;
    bool reading = false;
    while (index < str.Length)
    {
      if (((str[index] >= '0') && (str[index] <= '9')) || (str[index] == '.'))
      {
        if (reading)
        {
          name+=str[index];
        }
        else
        {
          float val = ScalarFromString(str, ref index);
          return new Parameter(val);
        }
      }
      else if (((str[index] >= 'a') && (str[index] <= 'z')) || (str[index] == '_'))
      {
        reading = true;
        name+=str[index];
      }
      else if (reading)
      {
        break;
      }
      else if ((str[index] == '+') || (str[index] == '-') || (str[index] == '*') || (str[index] == '/') || (str[index] == '(') || (str[index] == ')') || (str[index] == '~'))
      {
        char op = str[index];        
        if (op == '-')
        {
          // '-' is unary at the start or after any operator except ')': in "(-x" it becomes '~',
          // and in "a)-b" it stays a subtraction.
          if ((prev == null) || ((prev.mType == Parameter.Type.Operator) && (prev.mOperator != ')')))
          {
            op = '~';
          }
        }
        index++;
        return new Parameter(op);
      }
      index++;
    }
    if (reading)
    {
      if (name == "tp")
      {
        return new Parameter(Parameter.Type.TankPhase);
      }
      else if (name == "tl")
      {
        return new Parameter(Parameter.Type.TankLevel);
      }
      else if (name == "gp")
      {
        return new Parameter(Parameter.Type.StaffPhase);
      }
      else if (name == "gl")
      {
        return new Parameter(Parameter.Type.StaffLevel);
      }
      else if ((name.Length >= 2) && (name[0] == 's') && (name[1] == 'a'))
      {
        // skill attribute
        return new Parameter(Parameter.Type.SkillAttribute);
      }
      else if ((name.Length >= 3) && (name[0] == 'b') && (name[1] == 's') && (name[2] == 't'))
      {
        // ultimate bar boost
        return new Parameter(Parameter.Type.UltimateBoost);
      }
      // "_3" yields custom index 3; a non-digit after '_' fails the range check and the token
      // falls through to Nothing.
      if ((name.Length == 2) && (name[0] == '_'))
      {
        int index2 = name[1] - '0';
        if ((index2 >= 0) && (index2 < 10))
        {
          return new Parameter(index2);
        }
      }
    }
    // parameter not found
    return new Parameter(Parameter.Type.Nothing);
  }

  /// <summary>
  /// Parentheses and unknown characters get 0, below every real operator.
  /// </summary>
  private int Precedence(char op)
  {
    if (op == '~')
    {
      return 3;
    }
    else if ((op=='*')||(op=='/'))
    {
      return 2;
    }
    else if ((op == '+')||(op == '-'))
    {
      return 1;
    }
    return 0;
  }

  /// <summary>
  /// Holds one token; which of mValue, mOperator or mIndex is meaningful depends on mType.
  /// </summary>
  class Parameter
  {
    public enum Type
    {
      Nothing,
      Operator,
      Scalar,
      TankPhase,
      TankLevel,
      StaffPhase,
      StaffLevel,
      SkillAttribute,
      UltimateBoost,
      CustomValue,
    };

    public Parameter(Type type)
    {
      mType = type;
    }

    public Parameter(float value)
    {
      mValue = value;
      mType = Type.Scalar;
    }

    public Parameter(char op)
    {
      mOperator = op;
      mType = Type.Operator;
    }

    public Parameter(int index)
    {
      mIndex = index;
      mType = Type.CustomValue;
    }

    /// <summary>
    /// Only StaffLevel, SkillAttribute and UltimateBoost produce a value; every other type, or a
    /// missing argument, gives 0.
    /// </summary>
    public float Get(Player player, AbilityBase ability)
    {
      switch (mType)
      {
        case Type.StaffLevel:
          if (ability != null)
          {
            return ability.staffLevel;
          }
          break;
        case Type.SkillAttribute:
          if ((ability != null) && (ability.skillData != null))
          {
            // Example: trigger cap 10, cap diff 2, skill level 3 gives 10 + 2 * 2 = 14.
            return ability.skillData.mTriggerCap + (ability.skillData.mTriggerCapDiff * (ability.skillLevel - 1));
          }
          break;
        case Type.UltimateBoost:
          if (player != null)
          {
            return player.modifier.GetModifierOfType(AugmentType.UltimateEffect);
          }
          break;
      }
      return 0.0f;
    }

    public Type mType;
    public float mValue;
    public char mOperator;
    public int mIndex;
  }

  /// <summary>
  /// Result of the last evaluation, returned while the cache is valid.
  /// </summary>
  private float mValue;
  /// <summary>
  /// Starts true so that the first Evaluate computes the result.
  /// </summary>
  private bool mNeedReevaluation = true;
  /// <summary>
  /// Tokens in postfix order, as produced by Read or Overwrite.
  /// </summary>
  private List<Parameter> mStorage = new List<Parameter>();
}
