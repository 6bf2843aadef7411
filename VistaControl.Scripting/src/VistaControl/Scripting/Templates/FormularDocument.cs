/*
 * A script whose Main hands the input document back as output.
 */
using System;
using static VistaControl.Documents.Document;

VistaControl.Documents.Document Main(VistaControl.Documents.Document input)
{
    output = input;
//code;
    return output;
}
Main(input)
